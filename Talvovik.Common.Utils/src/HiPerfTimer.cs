/*
 * Measures elapsed time in seconds from the Windows performance counter. The constructor reads the
 * counter frequency once, in ticks per second. Start and Stop record counter readings, and
 * Duration and CurTime divide the tick difference by that frequency. The static sleep busy-waits
 * on the same counter.
 */
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Talvovik.Common.Utils
{
    public class HiPerfTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(
            out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(
            out long lpFrequency);

        private long m_startTime, m_stopTime;
        private long m_curTime;
        private long m_freq;

        // Constructor
        public HiPerfTimer()
        {
            m_startTime = 0;
            m_stopTime = 0;
            m_curTime = 0;

            // Construction fails with Win32Exception when the counter is unavailable, so an
            // existing instance always has a frequency to divide by.
            if (QueryPerformanceFrequency(out m_freq) == false)
            {
                // high-performance counter not supported
                throw new Win32Exception("high-performance counter not supported ");
            }
        }

        public void Start()
        {
            // let the current thread to finish it's time slice
            Thread.Sleep(0);

            // lets do the waiting threads there work
            QueryPerformanceCounter(out m_startTime);
        }

        public void Stop()
        {
            QueryPerformanceCounter(out m_stopTime);
        }

        /// <summary>
        /// Spins without yielding until the given number of seconds has passed, keeping a CPU busy
        /// throughout. Zero or a negative value returns after one loop reading.
        /// </summary>
        public static void sleep(double sleep)
        {
            long startTime;
            long freq;
            long curTime;

            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                throw new Win32Exception("high-performance counter not supported ");
            }
            QueryPerformanceCounter(out startTime);
            do
            {
                QueryPerformanceCounter(out curTime);
            }
            while ((curTime - startTime) / (double)freq < sleep);

        }

        public double CurTime
        {
            get
            {
                QueryPerformanceCounter(out m_curTime);
                // Reads the counter now without touching the stop reading, so it gives the running
                // time since Start.
                return (m_curTime - m_startTime) / (double)m_freq;
            }
        }

        public double Duration
        {
            get
            {
                // Example: with a frequency of 10,000,000 and readings 5,000,000 ticks apart, this
                // returns 0.5 seconds.
                return (m_stopTime - m_startTime) / (double)m_freq;
            }
        }
    }
}
