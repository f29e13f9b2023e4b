/*
 * Defines the temporary-folder base used by the test classes. It also tests helpers that wrap host
 * system calls: copying a tree, linking a folder, reading free disk space, timing, the foreground
 * process, mouse and key state, and opening a file in the shell. Each fact works in its own folder
 * under the temp path, and Dispose deletes it along with everything inside.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Talvovik.Common.Utils;
using Talvovik.Tests.Rs232;
using Xunit;

namespace Talvovik.Tests.Utils
{
    /// <summary>A test class whose tests work in a folder of their own, removed afterwards.</summary>
    public abstract class InTempFolder : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per fact, so a new GUID per instance gives each fact its own
        /// folder.
        /// </summary>
        protected readonly string m_dir = Path.Combine(Path.GetTempPath(), "talvovik-" + Guid.NewGuid().ToString("N"));

        protected InTempFolder()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // A recursive delete; Directory.Delete throws if the folder is already gone.
            Directory.Delete(m_dir, true);
        }
    }

    /// <summary>The helpers that call the Windows host, here its stand-ins from stubs/.</summary>
    public class WindowsHostTests : InTempFolder
    {
        [Fact]
        public void XCopyCopiesATreeAndFailsOnAMissingSource()
        {
            string source = Path.Combine(m_dir, "source");
            Directory.CreateDirectory(Path.Combine(source, "sub", "empty"));
            File.WriteAllText(Path.Combine(source, "top.txt"), "top");
            File.WriteAllText(Path.Combine(source, "sub", "inner.txt"), "inner");
            string dest = Path.Combine(m_dir, "dest");

            // The destination does not exist beforehand. The copy must bring over empty subfolders
            // as well as files.
            XCopy.Copy(source, dest);

            Assert.Equal("top", File.ReadAllText(Path.Combine(dest, "top.txt")));
            Assert.Equal("inner", File.ReadAllText(Path.Combine(dest, "sub", "inner.txt")));
            Assert.True(Directory.Exists(Path.Combine(dest, "sub", "empty")));
            // Assert.Throws matches the exact type, so a missing source must raise plain
            // Exception.
            Assert.Throws<Exception>(() => XCopy.Copy(Path.Combine(m_dir, "missing"), dest));
        }

        [Fact]
        public void LinkDirectoryReadsTheSourceThroughTheLink()
        {
            string source = Path.Combine(m_dir, "data");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "a.txt"), "through the link");
            string dest = Path.Combine(m_dir, "links");
            Directory.CreateDirectory(dest);

            // Creates dest/data pointing at source, so a file read through it returns the source's
            // text. Linking again once the link exists returns false.
            Assert.True(FileUtils.LinkDirectory(source, dest));
            Assert.Equal("through the link", File.ReadAllText(Path.Combine(dest, "data", "a.txt")));
            Assert.False(FileUtils.LinkDirectory(source, dest));
        }

        [Fact]
        public void DiskFreeSpaceIsWithinTheFileSystem()
        {
            long free = DiskFreeSpace.GetDiskFreeSpace(m_dir);
            DriveInfo drive = new DriveInfo(m_dir);
            Assert.InRange(free, 1, drive.TotalSize);
            // A path that does not exist reports 0 rather than throwing.
            Assert.Equal(0, DiskFreeSpace.GetDiskFreeSpace(Path.Combine(m_dir, "missing")));
        }

        [Fact]
        public void HiPerfTimerMeasuresASleep()
        {
            HiPerfTimer timer = new HiPerfTimer();
            timer.Start();
            Thread.Sleep(50);
            timer.Stop();
            // Duration is in seconds, so the 50 ms sleep must fall between 0.040 and 0.5.
            Assert.InRange(timer.Duration, 0.040, 0.5);
        }

        [Fact]
        public void ForegroundProcessKeysAndMouse()
        {
            // The test process itself must be reported as the active one.
            Assert.Equal(Process.GetCurrentProcess().Id, ActiveProcessDetector.GetActiveProcess().Id);
            bool criticalCrash;
            Assert.True(ActiveProcessDetector.AmIInActiveProcess(ActiveProcessDetector.GetForegroundWindow(), out criticalCrash));
            Assert.False(ActiveProcessDetector.AmIForegroundWindow(IntPtr.Zero));

            Assert.True(MouseEvent.SetCursorPos(10, 20));
            // A left-button down must show in the key state until the matching up event, while the
            // right button stays up.
            MouseEvent.mouse_event(MouseEvent.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
            Assert.True(KeyUtils.GetKeyState(Keys.LButton));
            Assert.False(KeyUtils.GetKeyState(Keys.RButton));
            MouseEvent.mouse_event(MouseEvent.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
            Assert.False(KeyUtils.GetKeyState(Keys.LButton));
        }

        [Fact]
        public void ShellOpensTheFileBrowserOnAFile()
        {
            string log = Path.Combine(m_dir, "shell.log");
            // The test later reads the shell call's record from the file this variable names.
            Environment.SetEnvironmentVariable("TALVOVIK_SHELL_EXECUTE_LOG", log);
            Shell.OpenAndSelectFileInExplorer("/data/scan 1.stl");
            // The path is quoted inside the argument so its space keeps it whole; the fields of
            // the record are separated by tabs.
            Assert.Equal("open\texplorer\t/select, \"/data/scan 1.stl\"\t\t1", File.ReadAllLines(log)[0]);
        }
    }
}
