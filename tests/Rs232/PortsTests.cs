using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using RS232CommuicationProviders;
using Xunit;

namespace Talvovik.Tests.Rs232
{
    /// <summary>Listing ports, connecting by name or "Auto", disconnecting.</summary>
    public class PortsTests
    {
        [Fact]
        public void ListsTheMachinesPortsOnce()
        {
            var ports = ComPortUtils.PopulateComPorts();
            Assert.Equal(SerialPort.GetPortNames().Distinct().OrderBy(p => p), ports.OrderBy(p => p));
        }

        [Fact]
        public void ConnectsByNameDisconnectsAndRefusesASilentPort()
        {
            using (var device = new SerialDevice("GPStage"))
            using (var silent = new SerialDevice("BeamPeek"))
            {
                var stage = new GPStageController(SerialDevice.OpenLogger());
                stage.OpenSerialPort(device.Port);
                Assert.True(stage.Connected);
                Assert.Equal(device.Port, stage.PortName);
                stage.CloseSerialPort();
                Assert.False(stage.Connected);
                Assert.Equal("Auto", stage.PortName);
                // a port whose device does not answer the binary probe
                Assert.Throws<RS232CommunicationProviderException>(() => stage.OpenSerialPort(silent.Port));
                Assert.False(stage.Connected);
                // nor the profiler's, to a controller without a logger: the time-out is reported
                var unanswered = Assert.Throws<RS232CommunicationProviderException>(() => new BeamPeekController(null).OpenSerialPort(device.Port));
                Assert.IsType<TimeoutException>(unanswered.InnerException.InnerException);
                // a port name that does not open, on either provider
                foreach (IRS232BasedController controller in new IRS232BasedController[] { stage, new BeamPeekController(SerialDevice.OpenLogger()) })
                {
                    Assert.Throws<RS232CommunicationProviderException>(() => controller.OpenSerialPort(Path.Combine(device.Folder, "none")));
                    Assert.False(controller.Connected);
                }
            }
        }

        /// <summary>
        /// "Auto" probes every port the machine lists, so it runs in a private mount namespace
        /// where the stand-in's pty is bound over each listed port: the real ones stay untouched.
        /// The example program connects and moves the stage there, then InitController connects
        /// another controller the same way (through Mono's C# shell).
        /// </summary>
        [Fact]
        public void AutoFindsTheControllerAmongTheListedPorts()
        {
            using (var device = new SerialDevice("ATCA"))
            {
                // as "Auto" with several devices does, a profiler probes the stage first
                Assert.Throws<RS232CommunicationProviderException>(() => new BeamPeekController(SerialDevice.OpenLogger()).OpenSerialPort(device.Port));
                string bin = Path.GetDirectoryName(typeof(PortsTests).Assembly.Location);
                string init = "var c = new RS232CommuicationProviders.ATCAMotionController(new Talvovik.Common.Utils.Logger()); " +
                              "System.Console.WriteLine(\"init: \" + c.InitController() + \" \" + c.PortName);";
                File.WriteAllText(Path.Combine(device.Folder, "init.cs"), init);
                string script = "pty=$(readlink -f \"$1\"); for p in /dev/ttyS* /dev/ttyUSB* /dev/ttyACM*; do " +
                                "[ -e \"$p\" ] && { mount --bind \"$pty\" \"$p\" || exit 9; }; done; " +
                                "mono \"$2/Example.exe\" \"0,0,0 1,0,0 0,1,0\" Auto 4 && " +
                                "csharp -r:\"$2/Talvovik.RS232CommuicationProviders.dll\" -r:\"$2/Talvovik.Common.Utils.dll\" \"$3\"";
                var start = new ProcessStartInfo("unshare", string.Format("-m sh -c '{0}' sh {1} {2} {3}",
                                                                         script, device.Port, bin, Path.Combine(device.Folder, "init.cs")))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = Path.GetTempPath()
                };
                using (var process = Process.Start(start))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    Assert.Equal(0, process.ExitCode);
                    Assert.Contains("position: 4", output);
                    Assert.Contains("port: /dev/tty", output);
                    Assert.Contains("init: True /dev/tty", output);
                }
            }
        }
    }
}
