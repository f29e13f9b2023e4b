using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Talvovik.Common.Utils;

namespace Talvovik.Tests.Rs232
{
    /// <summary>
    /// A socat pty pair with the stand-in device (stubs/device.py) on its far end; Port is the
    /// near end, which the controllers open by name.
    /// </summary>
    sealed class SerialDevice : IDisposable
    {
        readonly string m_dir;
        readonly Process m_socat;
        readonly Process m_player;

        public SerialDevice(string kind)
            : this("python3", Path.Combine(Repo.Stubs, "device.py") + " " + kind + " {0}")
        {
        }

        /// <summary>A device played by the given program; {0} in its arguments is the far end of the pair.</summary>
        public SerialDevice(string program, string arguments)
        {
            m_dir = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            Port = Path.Combine(m_dir, "port");
            string far = Path.Combine(m_dir, "device");
            m_socat = Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", Port, far));
            for (int i = 0; i < 100 && !(File.Exists(Port) && File.Exists(far)); i++)
                Thread.Sleep(20);
            m_player = Start(program, string.Format(arguments, far));
            Thread.Sleep(300);
        }

        public string Port { get; private set; }

        /// <summary>The pair's own folder, removed with it.</summary>
        public string Folder
        {
            get { return m_dir; }
        }

        /// <summary>A logger open on a file, as the controllers log exceptions through it.</summary>
        public static Logger OpenLogger()
        {
            Logger log = new Logger();
            log.Open(Path.GetTempFileName());
            return log;
        }

        static Process Start(string file, string arguments)
        {
            return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
        }

        public void Dispose()
        {
            foreach (Process p in new[] { m_player, m_socat })
            {
                try { p.Kill(); p.WaitForExit(2000); } catch (InvalidOperationException) { }
            }
            Directory.Delete(m_dir, true);
        }
    }

    static class Repo
    {
        /// <summary>The checkout's root: the first folder above the tests' output that holds stubs/.</summary>
        public static string Root
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string Stubs
        {
            get { return Path.Combine(Root, "stubs"); }
        }
    }
}
