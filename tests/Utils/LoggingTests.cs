/*
 * Tests the logging stack: the file logger's line format and severity limit, and the factory's
 * fallback logger. It also covers console output, the asynchronous decorator that writes through a
 * background queue, and the blocking and priority queues underneath. Log files get unique names
 * under the temp path. Their contents are read back only after the logger is closed or disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Talvovik.Common.Utils;
using Xunit;

namespace Talvovik.Tests.Utils
{
    /// <summary>A producer/consumer pipeline that keeps what it consumed.</summary>
    class IntPipeline : SimpleProducerConsumerProvider<int>
    {
        public readonly List<int> Processed = new List<int>();

        public void Put(int value)
        {
            // Hands the value to the base class queue; it is handled later in
            // ProcessProducedObjects.
            SetObjectForQueue(value);
        }

        protected override void ProcessProducedObjects(int value)
        {
            lock (Processed)
                Processed.Add(value);
        }
    }

    /// <summary>Loggers, the async logging pipeline and the queues under it.</summary>
    public class LoggingTests
    {
        static string TempFile()
        {
            return Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N") + ".log");
        }

        [Fact]
        public void FileLoggerWritesSeverityAndMessageAboveItsLimit()
        {
            string dir = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"), "sub");
            // With an Info limit, Debug is dropped while Warning and exception entries are
            // written. The sub folder does not exist yet, and the file must still appear inside
            // it.
            ILogger logger = LoggerFactory.GetLogger(dir, "a.log", Logger.Severity.Info);
            Assert.IsType<Logger>(logger);
            logger.Log(Logger.Severity.Debug, "hidden");
            // Extra arguments follow the message, each separated by a tab, so the line ends with
            // shown, x and y.
            logger.Log(Logger.Severity.Warning, "shown", "x", "y");
            logger.Log(new InvalidOperationException("boom"));
            logger.Close();
            string[] lines = File.ReadAllLines(Path.Combine(dir, "a.log"));
            // Opening the file writes an Info line of its own.
            Assert.Contains(lines, l => l.EndsWith("<Info>\tOpening Log File"));
            Assert.Contains(lines, l => l.EndsWith("<Warning>\tshown\tx\ty"));
            Assert.Contains(lines, l => l.Contains("<Error>\tException occured:\tSystem.InvalidOperationException"));
            Assert.DoesNotContain(lines, l => l.Contains("hidden"));
            // Opening a logger that is already open throws LoggerException.
            Assert.Throws<LoggerException>(() => { var twice = new Logger(); twice.Open(TempFile()); twice.Open(TempFile()); });

            // a path that cannot be made gives a logger that drops everything
            Assert.IsType<DummyLogger>(LoggerFactory.GetLogger("/proc/no-such-dir", "a.log"));
            var console = new StringWriter();
            var previous = Console.Out;
            // Console.Out is swapped to capture the text and restored in finally, so a failing
            // call cannot leave it redirected.
            Console.SetOut(console);
            try
            {
                new ConsoleLogger().Log(Logger.Severity.Info, "to console");
            }
            finally
            {
                Console.SetOut(previous);
            }
            Assert.Contains("to console", console.ToString());
        }

        [Fact]
        public void AsyncLoggerWritesEveryLineInOrder()
        {
            string file = TempFile();
            // Dispose must leave every queued line in the file, plus a summary line. Here 20 lines
            // plus "last" make 21, and the opening line is not counted.
            var logger = new LoggerAsyncDecorator(new Logger());
            logger.Open(file);
            for (int i = 0; i < 20; i++)
                logger.Log(Logger.Severity.Info, "line " + i);
            Thread.Sleep(200);
            logger.Log(Logger.Severity.Info, "last");
            logger.Dispose();
            var lines = File.ReadAllLines(file).Where(l => l.Contains("\tline ")).ToList();
            Assert.Equal(Enumerable.Range(0, 20).Select(i => "line " + i), lines.Select(l => l.Substring(l.LastIndexOf('\t') + 1)));
            Assert.Single(File.ReadAllLines(file), l => l.EndsWith("\tlast"));
            Assert.Contains(File.ReadAllLines(file), l => l.EndsWith("\t21 from 21 were written"));

            // opened and disposed with nothing logged
            string empty = TempFile();
            var idle = new LoggerAsyncDecorator(new Logger());
            idle.Open(empty);
            Thread.Sleep(50);
            idle.Dispose();
            // With nothing logged, the summary reads 0 from 0.
            Assert.Contains(File.ReadAllLines(empty), l => l.EndsWith("\t0 from 0 were written"));

            // never started, it disposes; held back by StartWait = false, it starts when set to true
            new IntPipeline().Dispose();
            var pipeline = new IntPipeline();
            // Setting StartWait false and then true releases the consumer. The value put
            // afterwards must be processed by the time Dispose returns.
            pipeline.StartWait = false;
            pipeline.StartWait = true;
            pipeline.Put(5);
            pipeline.Dispose();
            Assert.Equal(new[] { 5 }, pipeline.Processed);
        }

        [Fact]
        public void BlockingQueueHandsOverAndEndsWhenStopped()
        {
            var queue = new BlockingQueue<int>();
            int got = 0;
            // The reader blocks in Dequeue until the value is enqueued about 50 ms later.
            var reader = new Thread(() => got = queue.Dequeue());
            reader.Start();
            Thread.Sleep(50);
            queue.Enqueue(7);
            reader.Join(2000);
            Assert.Equal(7, got);
            // A timed Dequeue on an empty queue that is still open throws
            // InvalidOperationException. After StopAdding, the same call throws
            // ExceptionBlockingQueueEnd.
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue(50));
            queue.StopAdding();
            Assert.Throws<BlockingQueue<int>.ExceptionBlockingQueueEnd>(() => queue.Dequeue(50));
            // so does every later reader
            Assert.Throws<BlockingQueue<int>.ExceptionBlockingQueueEnd>(() => queue.Dequeue(50));
        }

        [Fact]
        public void PriorityQueuePopsInComparerOrder()
        {
            // With the default comparer, values pop smallest first whatever order they were pushed
            // in, and a Pop on an empty queue throws.
            var queue = new PriorityQueue<int>(Comparer<int>.Default);
            foreach (int i in new[] { 5, 1, 9, 3, 7, 2, 8 })
                queue.Push(i);
            Assert.Equal(7, queue.Count);
            var popped = new List<int>();
            while (queue.Count > 0)
                popped.Add(queue.Pop());
            Assert.Equal(new[] { 1, 2, 3, 5, 7, 8, 9 }, popped);
            Assert.Throws<InvalidOperationException>(() => queue.Pop());

            // Update reorders after a priority changed below the root
            var priority = new[] { 1, 2, 3, 4, 5, 6 };
            var byPriority = new PriorityQueue<int>(Comparer<int>.Create((a, b) => priority[a].CompareTo(priority[b])));
            for (int i = 0; i < priority.Length; i++)
                byPriority.Push(i);
            // Element 4's priority drops from 5 to 0 while it sits below the root. Update restores
            // the order, so 4 pops before 0, whose priority is 1.
            priority[4] = 0;
            byPriority.Update();
            Assert.Equal(4, byPriority.Pop());
            Assert.Equal(0, byPriority.Pop());
        }
    }
}
