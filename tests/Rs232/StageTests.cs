/*
 * Runs the BSQ stage, GP stage and robot controllers against devices played on pty pairs, checking
 * version, features, limits, moves, homing and stopping. Positions are set and read back in
 * millimetres while the device works in steps, so the asserted values test the controllers'
 * conversion: a fixed 33.333 steps per mm for the GP stage, and the features the device reports
 * for the others. Each test opens the port, drives the controller in sequence and closes the port
 * before the device is disposed. The last GP check disposes the device first, to see how a
 * controller reports a lost line.
 */
using System.Threading;
using RS232CommuicationProviders;
using Xunit;

namespace Talvovik.Tests.Rs232
{
    /// <summary>The BSQ stage, the GP stage and the robot against the stand-in device.</summary>
    public class StageTests
    {
        [Fact]
        public void BsqReadsFeaturesMovesStageAndFilterAndSwitchesSolenoid()
        {
            using (var device = new SerialDevice("BSQ"))
            {
                var bsq = new BSQController(SerialDevice.OpenLogger());
                bsq.OpenSerialPort(device.Port);
                Assert.Equal("2.13", bsq.GetControllerVersion());
                // GetFeatures fills this three-slot array from the device; slot 0 describes the
                // main stage.
                var features = new StageFeatures[3];
                bsq.GetFeatures(features);
                // the device's main stage: 50 mm, microstep exponent 4 (factor 8), 200 full steps/mm
                Assert.Equal(50, features[0].lengthMM);
                Assert.Equal(50, bsq.GetUpperLimitInMM(BSQcommands.mainStage), 6);
                // The ND filter's range comes out as 30 mm, which the out-of-range move below
                // relies on.
                Assert.Equal(30, bsq.GetUpperLimitInMM(BSQcommands.ndFilter), 6);
                bsq.SetPosition(BSQcommands.mainStage, 12.5);
                Assert.Equal(12.5, bsq.GetPosition(BSQcommands.mainStage), 6);
                bsq.GoHome(BSQcommands.mainStage);
                // GoHome returns before the motion ends, so the device is given time before
                // IsStopped is asked.
                Thread.Sleep(300);
                Assert.True(bsq.IsStopped(BSQcommands.mainStage));
                Assert.Equal(0, bsq.GetPosition(BSQcommands.mainStage), 6);
                bsq.Solonoide(true);
                // With the solenoid switched, LoopHomeEnd takes the stage to its far limit, read
                // back as the full 50 mm.
                bsq.LoopHomeEnd(BSQcommands.mainStage);
                Assert.Equal(50, bsq.GetPosition(BSQcommands.mainStage), 6);
                // 31 mm lies past the filter's 30 mm limit, so the controller refuses the move
                // with an exception instead of sending it.
                Assert.Throws<AtcaMotionControllerException>(() => bsq.SetPosition(BSQcommands.ndFilter, 31));
                bsq.SetPosition(BSQcommands.ndFilter, 12);
                // Just after the move, the filter still reports moving, while its position already
                // reads as the 12 mm target.
                Assert.False(bsq.IsStopped(BSQcommands.ndFilter));
                Assert.Equal(12, bsq.GetPosition(BSQcommands.ndFilter), 6);
                // Moving the filter leaves the main stage where LoopHomeEnd put it.
                Assert.Equal(50, bsq.GetPosition(BSQcommands.mainStage), 6);
                bsq.CloseSerialPort();
            }
        }

        [Fact]
        public void GpStageMovesReadsBackAndHomes()
        {
            using (var device = new SerialDevice("GPStage"))
            {
                var stage = new GPStageController(SerialDevice.OpenLogger());
                stage.OpenSerialPort(device.Port);
                Assert.Equal("2.125", stage.GetControllerVersion());
                stage.SetPosition(30);
                // The axis is still reported moving right after SetPosition returns.
                Assert.False(stage.IsStopped());
                // 30 mm is 999.99 steps, sent truncated as 999
                Assert.Equal(999 / 33.333, stage.GetPosition(), 6);
                stage.GoHome();
                Thread.Sleep(300);
                Assert.True(stage.IsStopped());
                Assert.Equal(0, stage.GetPosition(), 6);
                stage.LoopHomeEnd();
                // LoopHomeEnd goes to 180 mm: 33.333 × 180 = 5999.94 steps, truncated to 5999 and
                // read back as 5999 / 33.333 ≈ 179.972 mm.
                Assert.Equal((int)(33.333 * 180) / 33.333, stage.GetPosition(), 6);
                // 181 mm is beyond that 180 mm range, so the move is refused.
                Assert.Throws<AtcaMotionControllerException>(() => stage.SetPosition(181));
                stage.CloseSerialPort();
            }

            // a controller without a logger reports a lost line as a communication error
            var loggerless = new GPStageController(null);
            // The device is disposed as soon as the port opens, so the line is gone when
            // SetPosition runs.
            using (var device = new SerialDevice("GPStage"))
                loggerless.OpenSerialPort(device.Port);
            Assert.Throws<RS232CommunicationProviderException>(() => loggerless.SetPosition(10));
        }

        [Fact]
        public void RobotTypeFeaturesMovesAndStops()
        {
            using (var device = new SerialDevice("Robot"))
            {
                var robot = new RobotController(SerialDevice.OpenLogger());
                robot.OpenSerialPort(device.Port);
                Assert.Equal("2.13", robot.GetControllerVersion());
                // The device starts as NanoscanSlits; setting Millenia is then read back from it.
                Assert.Equal(RobotController.RobotType.NanoscanSlits, robot.GetRobotType());
                robot.SetRobotType(RobotController.RobotType.Millenia);
                Assert.Equal(RobotController.RobotType.Millenia, robot.GetRobotType());
                // The features read here give axis 2 the 30 mm limit queried next.
                robot.GetFeatures(new StageFeatures[3]);
                // axis 2 of the device: 30 mm, factor 1, 100 full steps/mm
                Assert.Equal(30, robot.GetUpperLimitInMM(2), 6);
                robot.SetPosition(2, 7.5);
                Assert.False(robot.IsStopped(2));
                // StopAll ends the pending move; the position then reads as the 7.5 mm target.
                robot.StopAll();
                Assert.True(robot.IsStopped(2));
                Assert.Equal(7.5, robot.GetPosition(2), 6);
                robot.GoHome(2);
                // Unlike the GP stage, the robot's home position is read back without a wait.
                Assert.Equal(0, robot.GetPosition(2), 6);
                robot.LoopHomeEnd(2);
                Assert.Equal(30, robot.GetPosition(2), 6);
                // 40 mm exceeds axis 2's 30 mm range, so the controller throws instead of moving.
                Assert.Throws<AtcaMotionControllerException>(() => robot.SetPosition(2, 40));
                robot.CloseSerialPort();
            }
        }
    }
}
