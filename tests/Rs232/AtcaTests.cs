using RS232CommuicationProviders;
using Xunit;

namespace Talvovik.Tests.Rs232
{
    public class AtcaTests
    {
        [Fact]
        public void MovesReadsBackAndHomes()
        {
            using (var device = new SerialDevice("ATCA"))
            {
                var atca = new ATCAMotionController(SerialDevice.OpenLogger());
                atca.OpenSerialPort(device.Port);
                Assert.Equal("2.125", atca.GetControllerVersion());
                atca.SetPosition(AtcaCommands.AxisX, 10);
                Assert.False(atca.IsStopped(AtcaCommands.AxisX));
                Assert.Equal(10, atca.GetPosition(AtcaCommands.AxisX), 6);
                atca.GoHome(AtcaCommands.AxisX);
                System.Threading.Thread.Sleep(300);
                Assert.True(atca.IsStopped(AtcaCommands.AxisX));
                Assert.Equal(0, atca.GetPosition(AtcaCommands.AxisX), 6);
                atca.LoopHomeEnd(AtcaCommands.AxisX);
                Assert.Equal(atca.GetUpperLimitInMM(AtcaCommands.AxisX), atca.GetPosition(AtcaCommands.AxisX), 6);
                Assert.Throws<AtcaMotionControllerException>(() => atca.SetPosition(AtcaCommands.AxisX, 200));

                // the Y axis answers for itself
                atca.SetPosition(AtcaCommands.AxisY, 20);
                Assert.False(atca.IsStopped(AtcaCommands.AxisY));
                Assert.Equal(20, atca.GetPosition(AtcaCommands.AxisY), 6);
                Assert.Equal(atca.GetUpperLimitInMM(AtcaCommands.AxisX), atca.GetPosition(AtcaCommands.AxisX), 6);
                atca.CloseSerialPort();
            }
        }
    }
}
