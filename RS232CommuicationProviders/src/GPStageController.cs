/*
 * Drives a single-axis stage over the serial link. Each command is a byte payload that starts with
 * the X-axis code and an operation code, sent with the "O" command string through the base class's
 * communication provider. Replies are decoded with the single-value serializers. Positions are
 * converted between millimetres and steps by one StageLimitsD built from the fixed constants
 * below, and SetPosition checks the converted step count against those limits before anything is
 * sent.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Talvovik.Common.Utils;

namespace RS232CommuicationProviders
{
    public class GPStageController : RS232ControllerBase
    {
        /// <summary>
        /// Fixed geometry passed to StageLimitsD: a lower limit of 0, full steps per mm, microsteps
        /// and travel length in mm.
        /// </summary>
        private const double STAGE_X_Full_Steps_In_MM = 33.333;
        private const int STAGE_X_MicroSteps = 1;
        private const uint STAGE_X_LENGTH_MM = 180;

        /// <summary>
        /// Handed to the base constructor as this controller's expected init response.
        /// </summary>
        private const string GPStageInitResponse = "\rC";

        public event ReceivedPacketsEventHandler PacketsReceived;

        private IRS232DataSerializationManager m_serializationManager;
        private string m_sentCommand;
        private StageLimitsD m_stageLimits;

        public GPStageController(Logger log) : base(GPStageInitResponse, log)
        {
            m_log = log;
            m_stageLimits = new StageLimitsD(
                0,
                STAGE_X_Full_Steps_In_MM,
                STAGE_X_MicroSteps,
                STAGE_X_LENGTH_MM);
        }

        /// <summary>
        /// Reads one byte and returns if it is ACK; otherwise it drains the remaining bytes from
        /// the port without decoding them. On error it logs and discards the input buffer, so a
        /// partial reply is not left for the next read.
        /// </summary>
        private void DataRecievedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            if (m_rs232CommunicationProvider.Connected)
            {
                try
                {
                    var buffer = new byte[1];
                    m_rs232CommunicationProvider.ComPort.Read(buffer, 0, 1);
                    if (buffer[0] == RS232CommunicationProvider.ACK)// do not send
                    {
                        return;
                    }

                    var commandResp = new byte[(ushort)m_rs232CommunicationProvider.ComPort.BytesToRead];
                    if (m_rs232CommunicationProvider.ComPort.IsOpen)
                    {
                        m_rs232CommunicationProvider.ComPort.Read(commandResp, 0, commandResp.Length);
                    }

                }
                catch (Exception exception)
                {
                    m_log?.Log(exception);
                    m_rs232CommunicationProvider.ComPort.DiscardInBuffer();
                }
            }
        }

        protected override void SetDataReceivedHandler()
        {
            m_serialDataReceivedEventHandler = null;
        }

        /// <summary>
        /// Expects four reply bytes. FloatDataSerializer reads bytes 1 to 4 and divides by 1000, so
        /// a raw 1234 is returned as "1.234".
        /// </summary>
        public override string GetControllerVersion()
        {
            var serializer = new FloatDataSerializer(m_rs232CommunicationProvider.SendCommandAndTakeData("O", 4, new byte[]{AtcaCommands.AxisX, AtcaCommands.GET_FW_VERSION}), 1);
            serializer.Serialize();
            return serializer.GetSerializationString();
        }

        /// <summary>
        /// Empty: every command method in this class calls the provider directly.
        /// </summary>
        protected override void PrepareAndSendCommand(string response, params byte[] command)
        {
        }

        /// <summary>
        /// Returns true whenever the 16-bit status read from reply bytes 3 and 4 is nonzero.
        /// </summary>
        public bool IsStopped()
        {
            var serializer = new UShortDataSerializer(m_rs232CommunicationProvider.SendCommandAndTakeData("O", 2, new byte[]{AtcaCommands.AxisX, AtcaCommands.GET_STATUS_OP}), 1);
            serializer.Serialize();
            return serializer.GetData() != 0;
        }

        public void GoHome()
        {
            var cmd = new List<byte>();
            cmd.Add(AtcaCommands.AxisX); // axis
            cmd.Add(AtcaCommands.HOME_OP);
            m_rs232CommunicationProvider.TryToSendCommand("O", cmd.ToArray());
        }

        /// <summary>
        /// The payload is the axis, the operation, the stage's upper limit as BitConverter bytes
        /// and a direction byte of 1.
        /// </summary>
        public void LoopHomeEnd()
        {
            var cmd = new List<byte>();
            cmd.Add(AtcaCommands.AxisX); // axis
            cmd.Add(AtcaCommands.LOOP_HOME_END_OP);
            var lim = BitConverter.GetBytes(m_stageLimits.UpperLimit);
            cmd.AddRange(lim);
            cmd.Add(1); // dir. to 1
            m_rs232CommunicationProvider.TryToSendCommand("O", cmd.ToArray());
        }

        /// <summary>
        /// The millimetre value is converted to steps first. A step count outside the limits throws
        /// AtcaMotionControllerException, and nothing is sent.
        /// </summary>
        public void SetPosition(double value)
        {
            var cmd = new List<byte>();
            cmd.Add(AtcaCommands.AxisX); // axis
            cmd.Add(AtcaCommands.SET_POS_OP);

            var valueInSteps = m_stageLimits.ConvertMM2Steps(value);
            if (m_stageLimits.IsInLimits((int) valueInSteps))
            {
                var lim = BitConverter.GetBytes(valueInSteps);
                cmd.AddRange(lim);
                m_rs232CommunicationProvider.TryToSendCommand("O", cmd.ToArray());
            }
            else
            {
                throw new AtcaMotionControllerException($"Position: {valueInSteps} is out of limits. Lower Limit: {m_stageLimits.LowerLimit}, Upper Limit: {m_stageLimits.UpperLimit}");
            }
        }

        /// <summary>
        /// Reads the absolute step count from reply bytes 1 to 4 and converts it to millimetres
        /// with the same limits that SetPosition uses.
        /// </summary>
        public double GetPosition()
        {
            var serializer = new Uint32DataSerializer(m_rs232CommunicationProvider.SendCommandAndTakeData("O", 4, new byte[]{AtcaCommands.AxisX, AtcaCommands.GET_ABS_POS}), 1);
            serializer.Serialize();
            var dataInSteps = serializer.GetData();
            return m_stageLimits.ConvertSteps2MM(dataInSteps);
        }

        public double GetLowerLimitInMM()
        {
           return m_stageLimits.GetLowerLimitInMM();
        }

        public double GetUpperLimitInMM()
        {
            return m_stageLimits.GetUpperLimitInMM();
        }
    }
}
