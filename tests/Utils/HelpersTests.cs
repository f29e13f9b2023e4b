/*
 * Exercises the shared utility library through xUnit facts that each run in a fresh temporary
 * folder inherited from InTempFolder. The small classes at the top plug test behaviour into the
 * library's abstract bases: settings mapped onto section and key pairs of an XML file, a process
 * action that counts created files, a buffered filter that records what it applies, a parameter
 * provider that keys strings by length, and a region writer that records points. The facts drive
 * these and the library's static helpers. They assert on values written and read back, on process
 * events signalled through wait handles, and on folder names built from the current time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Talvovik.Common.Geometry;
using Talvovik.Common.Utils;
using Talvovik.Tests.Rs232;
using Xunit;

namespace Talvovik.Tests.Utils
{
    /// <summary>
    /// Each property reads or writes one key in the scan section on every access, with no cached
    /// copy. The test relies on a value set through one instance being seen by a second instance
    /// loaded from the same file. The read-only properties only exercise the parsers for 3D points,
    /// booleans and point lists.
    /// </summary>
    class ScanSettings : ConfigBase
    {
        public ScanSettings(string filename)
        {
            // The XML is loaded at construction, so the file must exist before the object is
            // built.
            LoadXml(filename);
        }

        public int Lines { get { return ReadInt("scan", "lines"); } set { WriteInt("scan", "lines", value); } }
        public float Speed { get { return ReadFloat("scan", "speed"); } set { WriteFloat("scan", "speed", value); } }
        public PointF Origin { get { return ReadPoint("scan", "origin"); } set { WritePoint("scan", "origin", value); } }
        public Rectangle Area { get { return ReadRectangle("scan", "area"); } set { WriteRectangle("scan", "area", value); } }
        public Point3D Offset { get { return ReadPoint3D("scan", "offset"); } }
        public bool Enabled { get { return ReadBool("scan", "enabled"); } }
        public PointF[] Path { get { return ReadPoints("scan", "path"); } }

        /// <summary>
        /// Targets a section the file does not contain; the test expects ConfigException rather
        /// than the section being created.
        /// </summary>
        public void WriteToMissingSection()
        {
            WriteInt("nosuch", "key", 1);
        }
    }

    /// <summary>Finishes when the process it runs has written every expected file.</summary>
    class ProcessAction : ActionProcessBase<ProcessRunner>
    {
        readonly int m_expected;
        /// <summary>
        /// Counts files reported as created; it is compared with m_expected after each increment.
        /// </summary>
        int m_created;

        public ProcessAction(ProcessRunner runner, ILog log, int expected) : base(runner, log)
        {
            m_expected = expected;
        }

        protected override bool OnFileCreatedInternal(string processName, int id, string filename)
        {
            // Pre-increment, then compare. With an expected count of 1, the first created file
            // returns true, which the test sees as the action completing. A second file would give
            // 2 and return false.
            return ++m_created == m_expected;
        }
    }

    /// <summary>
    /// BufferItem does nothing, so Applied holds exactly what the base class passes to ApplyFilter,
    /// in that order.
    /// </summary>
    class Recorder : BufferedFilter<int>
    {
        public readonly List<int> Applied = new List<int>();

        public Recorder(int size) : base(size)
        {
        }

        protected override void BufferItem(int item)
        {
        }

        protected override void ApplyFilter(int item)
        {
            Applied.Add(item);
        }
    }

    class NamedParams : ParamsProvider<int, string>
    {
        /// <summary>
        /// Strings of equal length share a key, so a later one with the same length replaces an
        /// earlier one.
        /// </summary>
        protected override int GetKeyFromParam(string param)
        {
            return param.Length;
        }
    }

    /// <summary>
    /// Records points and whether Dispose ran, so the composite test can check that both calls
    /// reach every writer.
    /// </summary>
    class ListWriter : IRegionWriter<int>
    {
        public readonly List<int> Points = new List<int>();
        public bool Disposed;

        public void PointWrite(int point)
        {
            Points.Add(point);
        }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    /// <summary>Settings, arguments, processes, files, timing, OS, text, small helpers.</summary>
    public class HelpersTests : InTempFolder
    {
        [Fact]
        public void SettingsReadBackWhatWasWritten()
        {
            string file = Path.Combine(m_dir, "settings.xml");
            // lines is written in hexadecimal and must read as 16. path is a list of x,y pairs
            // separated by semicolons, with spaces, a newline and a trailing separator, and must
            // still give exactly two points.
            File.WriteAllText(file, "<settings><scan><lines>0x10</lines><offset>1.5,-2,3</offset><enabled>true</enabled><path>-1.5, 2.5;\n3.0,-4.0;</path></scan></settings>");
            var settings = new ScanSettings(file);
            Assert.Equal(new[] { new PointF(-1.5f, 2.5f), new PointF(3, -4) }, settings.Path);
            Assert.Equal(16, settings.Lines);
            Assert.Equal(new Point3D(1.5, -2, 3), settings.Offset);
            Assert.True(settings.Enabled);
            settings.Lines = 42;
            settings.Speed = 2.345f;
            settings.Origin = new PointF(1.25f, -3);
            settings.Area = new Rectangle(1, 2, 30, 40);
            var reread = new ScanSettings(file);
            Assert.Equal(42, reread.Lines);
            // 2.345 written comes back as 2.35, so the test expects the stored float to be rounded
            // to two decimals.
            Assert.Equal(2.35f, reread.Speed);
            Assert.Equal(new PointF(1.25f, -3), reread.Origin);
            Assert.Equal(new Rectangle(1, 2, 30, 40), reread.Area);
            Assert.Throws<ConfigException>(() => reread.WriteToMissingSection());
            // A value that is not a number makes reading Lines throw ConfigException instead of
            // returning a default.
            File.WriteAllText(file, "<settings><scan><lines>many</lines></scan></settings>");
            Assert.Throws<ConfigException>(() => new ScanSettings(file).Lines);
        }

        [Fact]
        public void ArgumentsParserReadsSwitchesAndValues()
        {
            // Single dash, double dash and slash all mark a switch. A value is either the next
            // argument or follows a colon or equals sign, with the quotes stripped and the inner
            // colon kept. A switch followed by another switch reads as "true", and a bare word
            // with no switch before it is dropped. Keys match without regard to case, and the
            // later -Name other does not replace the first value.
            var args = new ArgumentsParser(new[] { "-name", "value", "--flag", "/path:\"a-:-b\"", "/x=y", "stray", "-Name", "other" });
            Assert.Equal("value", args["name"]);
            Assert.Equal("value", args["NAME"]);
            Assert.Equal("true", args["flag"]);
            Assert.Equal("a-:-b", args["path"]);
            Assert.Equal("y", args["x"]);
            Assert.Null(args["stray"]);
            // The test expects SingleInstance to be set once a parser has been built.
            Assert.NotNull(ArgumentsParser.SingleInstance);
        }

        [Fact]
        public void ProcessRunnerReportsOutputExitCodeAndFiles()
        {
            var log = SerialDevice.OpenLogger();
            var runner = new ProcessRunner(log);
            string output = Path.Combine(m_dir, "out.txt");
            var lines = new List<string>();
            var created = new List<string>();
            var notCreated = new List<string>();
            var exited = new ManualResetEvent(false);
            runner.OnOutputDataReceived += (name, id, message) => { lock (lines) lines.Add(message); };
            // Expected files are reported one event each. Whichever event carries the last flag
            // sets the handle, whether the file was created or not.
            runner.OnOutputFileCreated += (name, id, file, last) => { created.Add(file); if (last) exited.Set(); };
            runner.OnOutputFileNotCreated += (name, id, file, last) => { notCreated.Add(file); if (last) exited.Set(); };
            // The script writes out.txt but never missing.txt, so one expected file lands in each
            // list.
            var script = new ProcessRunnerArguments("/bin/sh", null, m_dir, "-c \"echo hello; sleep 1; echo done > out.txt\"", 7,
                                                     new[] { output, Path.Combine(m_dir, "missing.txt") });
            runner.RunProcess(script);
            Assert.True(exited.WaitOne(10000));
            Assert.Equal(new[] { output }, created);
            Assert.Single(notCreated);
            // Output lines arrive on their own event. The pause lets the last of them land before
            // the list is read, under the same lock the handler takes.
            Thread.Sleep(100);
            lock (lines)
                Assert.Contains("hello", lines);
            Assert.False(runner.IsProcessRunning);

            // RunProcessSync returns whether the process exited with zero: exit 0 gives true and
            // exit 3 gives false.
            Assert.True(runner.RunProcessSync(new ProcessRunnerArguments("/bin/sh", null, m_dir, "-c \"exit 0\"", 0, new string[0]) { Timeout = 10000 }));
            Assert.False(runner.RunProcessSync(new ProcessRunnerArguments("/bin/sh", null, m_dir, "-c \"exit 3\"", 0, new string[0]) { Timeout = 10000 }));
            // more output than a pipe holds
            Assert.True(runner.RunProcessSync(new ProcessRunnerArguments("/bin/sh", null, m_dir, "-c \"head -c 300000 /dev/zero; head -c 300000 /dev/zero >&2\"", 0, new string[0]) { Timeout = 5000 }));
            // A program that cannot be started throws ProcessRunnerException straight from
            // RunProcess rather than through an event.
            Assert.Throws<ProcessRunnerException>(() => runner.RunProcess(new ProcessRunnerArguments("/no/such/program", null, m_dir, "", 0, new string[0])));

            // an action that finishes when the process has written its files
            var action = new ProcessAction(new ProcessRunner(log), log, 1);
            var finished = new ManualResetEvent(false);
            action.ActionFinished += a => finished.Set();
            // Execute only starts the action. It completes later, when OnFileCreatedInternal
            // returns true for the expected count, and that raises ActionFinished.
            Assert.Equal(ActionState.Started, action.Execute());
            action.Process.RunProcess(new ProcessRunnerArguments("/bin/sh", null, m_dir, "-c \"sleep 0.2; touch made.txt\"", 1, new[] { Path.Combine(m_dir, "made.txt") }));
            Assert.True(finished.WaitOne(10000));
            Assert.Equal(ActionState.Completed, action.State);

            // a file handler that throws ends the action in Error
            var failing = new ProcessAction(new ProcessRunner(log), log, 1);
            // An exception from this handler must still end the action: ActionFinished fires and
            // the state becomes Error.
            failing.OnFileCreated += (sender, file) => { throw new IOException("cannot read " + file); };
            var failed = new ManualResetEvent(false);
            failing.ActionFinished += a => failed.Set();
            failing.Execute();
            failing.Process.RunProcess(new ProcessRunnerArguments("/bin/sh", null, m_dir, "-c \"touch other.txt\"", 1, new[] { Path.Combine(m_dir, "other.txt") }));
            Assert.True(failed.WaitOne(10000));
            Assert.Equal(ActionState.Error, failing.State);
        }

        [Fact]
        public void FileUtilsFindFoldersUpwardAndMakeUniqueTimeStampedFolders()
        {
            var fileSystem = new FileSystemServices();
            // The overload without a start folder is expected to find the project folder from
            // where the tests run.
            var found = FileUtils.FindDirectoryUp(fileSystem, "Talvovik.Common.Utils");
            Assert.True(File.Exists(Path.Combine(found.FullName, "Talvovik.Common.Utils.csproj")));
            Directory.CreateDirectory(Path.Combine(m_dir, "a", "target"));
            Directory.CreateDirectory(Path.Combine(m_dir, "a", "b", "c"));
            // Starting in a/b/c, the search moves up through b to a and returns a/target. A name
            // found nowhere up to the root gives null.
            var fromStart = FileUtils.FindDirectoryUp(fileSystem, new DirectoryInfo(Path.Combine(m_dir, "a", "b", "c")), "target");
            Assert.Equal(Path.Combine(m_dir, "a", "target"), fromStart.FullName);
            Assert.Null(FileUtils.FindDirectoryUp(fileSystem, new DirectoryInfo(m_dir), "found-nowhere"));

            // Both calls use the same year-only format, so the names would collide. The second
            // call must yield a different folder that exists. The first name is the prefix, an
            // underscore and the formatted time.
            var first = FileUtils.GetUniqueDirectoryInfoWithTimeStamp(fileSystem, m_dir, "yyyy", "run");
            var second = FileUtils.GetUniqueDirectoryInfoWithTimeStamp(fileSystem, m_dir, "yyyy", "run");
            Assert.Equal("run_" + DateTime.Now.Year, first.Name);
            Assert.True(first.Exists);
            Assert.True(second.Exists);
            Assert.NotEqual(first.FullName, second.FullName);
            // The result is the base path joined with the formatted time, with no prefix and no
            // underscore.
            Assert.Equal(Path.Combine(m_dir, "x", DateTime.Now.ToString("MM")), FileUtils.CreateUniqueFolderNameWithTimeStamp(Path.Combine(m_dir, "x"), "MM"));
        }

        [Fact]
        public void TimingOsAndTextHelpers()
        {
            // With 2 passed to the constructor, Count is back at 0 after the second End. The
            // average of the 20 ms and 40 ms sleeps, about 30, must fall in the loose 25 to 200
            // range.
            var measure = new AverageTimeMeasure("step", 2);
            measure.Start();
            Thread.Sleep(20);
            measure.End();
            measure.Start();
            Thread.Sleep(40);
            measure.End();
            Assert.InRange(measure.GetAverage(), 25, 200);
            Assert.Equal(0, measure.Count);
            Assert.StartsWith("step ", measure.GetAverageText());

            // On this host the version check must report Unknown.
            Assert.Equal(OperatingSystemUtils.WinNTVersion.Unknown, OperatingSystemUtils.GetWindowsVersion());

            using (var bitmap = new Bitmap(10, 10))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 10))
            {
                const string text = "the quick brown fox jumps over the lazy dog";
                // Wraps to a width of 80 as measured with this Graphics and font. The checks below
                // need more than one row, every row within 80 once its trailing spaces are
                // trimmed, and no letters lost or reordered.
                string wrapped = StringUtils.GetWordwrapped(text, g, font, 80);
                string[] rows = wrapped.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.True(rows.Length > 1);
                Assert.All(rows, r => Assert.True(g.MeasureString(r.TrimEnd(), font).Width <= 80, r));
                Assert.Equal(text.Replace(" ", ""), string.Concat(rows).Replace(" ", ""));
            }
        }

        [Fact]
        public void SmallHelpers()
        {
            // Items 1 to 5 are fed with size 3: 1 to 4 are applied as they arrive and 5 only on
            // Flush.
            var filter = new Recorder(3);
            foreach (int i in new[] { 1, 2, 3, 4, 5 })
                filter.FilterItem(i);
            Assert.Equal(new[] { 1, 2, 3, 4 }, filter.Applied);
            filter.Flush();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, filter.Applied);

            // Assigning Params keys each string by its length, so "cc" replaces "bb" under key 2
            // and the list reads back as a and cc.
            var source = new NamedParams { Params = new[] { "a", "bb", "cc" } };
            Assert.Equal(new[] { "a", "cc" }, source.Params);
            var target = new NamedParams();
            // Copies the source's parameters into the target's dictionary under the same keys.
            source.RegisterParamsOnParamsProvider(target);
            Assert.Equal("cc", target.ParamsDictionary[2]);

            // CreateEntity is true when any predicate holds: 3 matches x == 3 even though it fails
            // x > 5, while 4 matches neither.
            var operations = new OperationContainer<int> { x => x > 5, x => x == 3 };
            Assert.True(operations.CreateEntity(3));
            Assert.False(operations.CreateEntity(4));

            // The composite passes each write and the disposal on to every writer added.
            var writers = new RegionWriterComposite<int>();
            var w1 = new ListWriter();
            var w2 = new ListWriter();
            writers.AddWriter(w1);
            writers.AddWriter(w2);
            writers.PointWrite(9);
            writers.Dispose();
            Assert.Equal(new[] { 9 }, w2.Points);
            Assert.True(w1.Disposed && w2.Disposed);

            // Looks a method up by name on the object's type and returns null when there is none.
            Assert.Equal("GetAverage", ReflectionUtils.GetMethodInfo(new AverageTimeMeasure("x"), "GetAverage").Name);
            Assert.Null(ReflectionUtils.GetMethodInfo(this, "NoSuchMethod"));
            Assert.Equal(3.5, MathUtils.Max(3.5, -1));
            Assert.Equal(2, MathUtils.Max(1, 2));
        }
    }
}
