using RS232CommuicationProviders;
using Xunit;

namespace Talvovik.Tests.Rs232
{
    /// <summary>The BeamPeek profiler over the Ophir text protocol.</summary>
    public class BeamPeekTests
    {
        [Fact]
        public void ReadsSerialsTemperaturesAndOffsetsAndSetsTheFocalPlane()
        {
            using (var device = new SerialDevice("BeamPeek"))
            {
                var beamPeek = new BeamPeekController(SerialDevice.OpenLogger());
                beamPeek.OpenSerialPort(device.Port);
                Assert.Equal("*1.07", beamPeek.GetControllerVersion());
                Assert.Equal("700123", beamPeek.GetSerialNumber());
                Assert.Equal("BP: 700123, Camera: C-4411, Juno: J-0815, Sensor: S-2044", beamPeek.GetAllSerialNumbers());
                Assert.Equal("38.5", beamPeek.GetBodyTemp());
                Assert.Equal(BeamPeekController.sensor_state.ok, beamPeek.GetBodyState());
                Assert.Equal("51.0", beamPeek.GetCamTemp());
                Assert.Equal(BeamPeekController.sensor_state.warning, beamPeek.GetCamState());
                Assert.Equal("0.250", beamPeek.GetFocalPlaneOffset());
                // The setter returns the device's reply to the set command, and the read after it
                // must show the new offset.
                Assert.Equal("*SF 0.400", beamPeek.SetFocalPlaneOffset("0.400"));
                Assert.Equal("0.400", beamPeek.GetFocalPlaneOffset());
                Assert.Equal("-0.012", beamPeek.GetXOffset());
                Assert.Equal("0.034", beamPeek.GetYOffset());
                beamPeek.CloseSerialPort();
            }
        }

        /// <summary>A text device that answers every line, but not as the profiler does, is refused.</summary>
        [Fact]
        public void RefusesAPortWhoseDeviceDoesNotAnswerTheProbe()
        {
            // The script echoes every read back with each '$' byte replaced by '?', so each line
            // gets an answer but never the profiler's own reply.
            const string echo = "-c \"import os, sys\nfd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)\nwhile True: os.write(fd, os.read(fd, 100).replace(b'$', b'?'))\" {0}";
            using (var other = new SerialDevice("python3", echo))
            {
                var beamPeek = new BeamPeekController(SerialDevice.OpenLogger());
                // Any answer other than the profiler's reply must fail the probe, not just
                // silence.
                Assert.Throws<RS232CommunicationProviderException>(() => beamPeek.OpenSerialPort(other.Port));
                // A refused probe leaves the controller disconnected, so a later OpenSerialPort
                // starts from a closed state.
                Assert.False(beamPeek.Connected);
            }
        }
    }
}
