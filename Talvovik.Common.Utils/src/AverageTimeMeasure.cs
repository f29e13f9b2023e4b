using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// This class measures time in ms to do something N times, and averages it.
    /// </summary>
    public class AverageTimeMeasure
    {
        private double m_ms;
        private int m_count;
        private string m_text;
        private int m_countToReset;
        private DateTime m_last;

        /// <summary>
        /// Get the number of times "End" was called since the last reset
        /// </summary>
        public int Count { get { return m_count; } }


        public AverageTimeMeasure(string text)
        {
            m_text = text;
            // This constructor does not call Reset; the fields start at zero anyway.
            m_countToReset = 50;
        }

        public AverageTimeMeasure(string text, int countToReset)
        {
            m_text = text;
            m_countToReset = countToReset;
            Reset();
        }

        public void Reset()
        {
            m_ms = 0;
            m_count = 0;
        }

        /// <summary>
        /// Start measuring time
        /// </summary>
        public void Start()
        {
            m_last = DateTime.Now;
        }

        /// <summary>
        /// Stop measuring time
        /// </summary>
        public void End()
        {
            // Uses wall-clock time, so clock changes between Start and End skew the sum.
            m_ms += (DateTime.Now - m_last).TotalMilliseconds;
            m_count++;
        }

        /// <summary>
        /// Get the average, and reset the class if needed (m_countToReset)
        /// </summary>
        public double GetAverage()
        {
            // With no samples the sum, zero after a reset, is returned.
            if (m_count == 0)
                return m_ms;

            double av = m_ms / m_count;
            // Resets exactly on the countToReset-th sample, e.g. after 50 End calls the next
            // average starts fresh; reading at 49 or 51 does not reset.
            if (m_count == m_countToReset)
                Reset();
            return av;
        }

        public string GetAverageText()
        {
            return string.Format("{0} {1:0.0} ms\n", m_text, GetAverage());
        }
    }
}
