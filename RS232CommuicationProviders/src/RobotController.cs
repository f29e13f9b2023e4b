/*
 * Drives a three-axis stage and reads the controller's identity over the serial link, sending "O"
 * commands whose payload starts with an axis byte and an AtcaCommands operation. Each axis byte 1,
 * 2 or 3 maps to its own StageLimitsD, which GetFeatures refreshes from the controller's reported
 * length, microsteps and steps per mm. Set positions only after that call, because until then the
 * limits hold whatever the parameterless constructor gave them. Communication failures are logged
 * and turned into fallback values, while out-of-range positions throw
 * AtcaMotionControllerException.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Talvovik.Common.Utils;

namespace RS232CommuicationProviders
{
    public class RobotController : RS232ControllerBase
    {
        private const string RobotInitResponse = "\rD";

        public enum RobotType
        {
            NanoscanSlits = 1,
            IPG = 2,
            Millenia = 3
        }

        public const Byte AxisX = 3;
        public const Byte AxisY = 2;
        public const Byte AxisZ = 1;

        private StageLimitsD m_xStageLimits;
        private StageLimitsD m_yStageLimits;
        private StageLimitsD m_zStageLimits;
        /// <summary>
        /// Keyed by the raw axis byte: 1 holds m_xStageLimits, 3 holds m_yStageLimits and 2 holds
        /// m_zStageLimits. An axis outside 1 to 3 throws KeyNotFoundException at the lookup.
        /// </summary>
        private Dictionary<int, StageLimitsD> m_stagesLimits;
        
        /// <summary>
        /// Features from the last GetFeatures call, indexed by axis byte minus one.
        /// </summary>
        private StageFeatures[] sfa = new StageFeatures[3];

        public RobotController(Logger log) : base(RobotInitResponse, log)
        {
            m_log = log;
            m_stagesLimits = new Dictionary<int, StageLimitsD>();

            m_xStageLimits = new StageLimitsD();
            m_stagesLimits.Add(1, m_xStageLimits);

            m_yStageLimits = new StageLimitsD();
            m_stagesLimits.Add(3, m_yStageLimits);

            m_zStageLimits = new StageLimitsD();
            m_stagesLimits.Add(2, m_zStageLimits);
        }

        /// <summary>
        /// Returns after a single ACK byte; otherwise it drains what is pending. On error it logs
        /// and clears the input buffer.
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
        /// The reply is read in two ways. Bytes 1 to 4 give the version number divided by 1000,
        /// printed with two decimals. When more than eight bytes arrive, bytes 8, 7, 6 and 5 are
        /// added in that order as a hex suffix, so raw 1234 with bytes 5 to 8 = 78 56 34 12 gives
        /// "1.23 12345678". Only communication errors are caught; they return an empty string.
        /// </summary>
        public override string GetControllerVersion()
        {
            try
            {
                var data = m_rs232CommunicationProvider.SendRecieve("O", 4, new byte[]{1, AtcaCommands.GET_FW_VERSION});
                var add = "";
                if (data.Length > 8)
                {
                    add = string.Format(" {0:x2}{1:x2}{2:x2}{3:x2}", data[8], data[7], data[6], data[5]);
                }
                var serializer = new FloatDataSerializer(data, 1);
                serializer.Serialize();
                return $"{serializer.GetData():N2}{add}";
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
                return "";
            }
        }

        /// <summary>
        /// Reads the 16-bit type from reply bytes 3 and 4 and casts it without checking, so an
        /// unknown code comes back as an undefined enum value. A communication error returns 0,
        /// which is not a named member.
        /// </summary>
        public RobotType GetRobotType()
        {
            try
            {
                const int respLength = 2;
                var data = m_rs232CommunicationProvider.SendRecieve("O", respLength, new byte[]{1, AtcaCommands.GET_TYPE_OP});
                var serializer = new UShortDataSerializer(data, 1);
                serializer.Serialize();
                return (RobotType) serializer.GetData();
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
                return 0;
            }
        }

        /// <summary>
        /// Sends axis byte 0, then the type as the four BitConverter bytes of an int. No reply
        /// bytes are expected, and a failure is only logged.
        /// </summary>
        public void SetRobotType(RobotType rt)
        {
            var cmd = new List<byte>();
            cmd.Add(0x00);
            cmd.Add(AtcaCommands.SET_TYPE_OP);
            var lim = BitConverter.GetBytes((int) rt);
            cmd.AddRange(lim);
            try
            {
                m_rs232CommunicationProvider.SendRecieve("O", 0, cmd.ToArray());
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
                return;
            }
        }

        /// <summary>
        /// Queries axes 1, 3 and 2 in turn. Each six-byte reply gives length in mm, microsteps and
        /// full steps per mm, which fill sfa[axis - 1] and reset that axis's limits with a lower
        /// bound of 0. The caller's array needs at least three elements and is kept as this.sfa.
        /// Nothing is caught here, so a failure propagates and leaves the remaining axes unchanged.
        /// </summary>
        public void GetFeatures(StageFeatures[] sfa)
        {
            // A struct that is copied into the array on each assignment, so reusing it for the
            // next axis leaves earlier entries intact.
            StageFeatures sf;
            var serializer = new UShortArraySerializer(m_rs232CommunicationProvider.SendCommandAndTakeDataNoBug("O", 6, new byte[]{1, AtcaCommands.GET_FEATURES_OP}), 0);
            serializer.Serialize();
            var feat = serializer.GetData();
            sf.lengthMM = feat[0];
            sf.microSteps = feat[1];
            sf.fullStepsInMM = feat[2];
            sfa[0] = sf;

            m_xStageLimits.Reset(0, sf.fullStepsInMM, sf.microSteps, sf.lengthMM);

            serializer = new UShortArraySerializer(m_rs232CommunicationProvider.SendCommandAndTakeDataNoBug("O", 6, new byte[]{3, AtcaCommands.GET_FEATURES_OP}), 0);
            serializer.Serialize();
            feat = serializer.GetData();
            sf.lengthMM = feat[0];
            sf.microSteps = feat[1];
            sf.fullStepsInMM = feat[2];
            sfa[2] = sf;

            m_yStageLimits.Reset(0, sf.fullStepsInMM, sf.microSteps, sf.lengthMM);

            serializer = new UShortArraySerializer(m_rs232CommunicationProvider.SendCommandAndTakeDataNoBug("O", 6, new byte[]{2, AtcaCommands.GET_FEATURES_OP}), 0);
            serializer.Serialize();
            feat = serializer.GetData();
            sf.lengthMM = feat[0];
            sf.microSteps = feat[1];
            sf.fullStepsInMM = feat[2];
            sfa[1] = sf;

            m_zStageLimits.Reset(0, sf.fullStepsInMM, sf.microSteps, sf.lengthMM);

            this.sfa = sfa;
        }
        protected override void PrepareAndSendCommand(string response, params byte[] command)
        {
        }

        /// <summary>
        /// A communication failure returns true, so a caller waiting for the axis to stop ends
        /// instead of polling on.
        /// </summary>
        public bool IsStopped(byte axis)
        {
            try
            {
                const int respLength = 2;
                var data = m_rs232CommunicationProvider.SendRecieve("O", respLength, new byte[]{axis, AtcaCommands.GET_STATUS_OP});
                var serializer = new UShortDataSerializer(data, 1);
                serializer.Serialize();
                return serializer.GetData() != 0;
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
                return true;
            }
        }

        public void GoHome(byte axis)
        {
            var cmd = new List<byte>();
            cmd.Add(axis);
            cmd.Add(AtcaCommands.HOME_OP);
            try
            {
                m_rs232CommunicationProvider.SendRecieve("O", 0, cmd.ToArray());
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
            }
        }

        public void StopAll()
        {
            var cmd = new List<byte>();
            cmd.Add(00); // all
            cmd.Add(AtcaCommands.STOP_ALL_OP);
            try
            {
                m_rs232CommunicationProvider.SendRecieve("O", 0, cmd.ToArray());
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
            }
        }

        /// <summary>
        /// Sends the axis's own upper limit and a direction byte of 1. The limit lookup runs before
        /// the try, so an unknown axis throws instead of being logged.
        /// </summary>
        public void LoopHomeEnd(byte axis)
        {
            var cmd = new List<byte>();
            cmd.Add(axis); // axis
            cmd.Add(AtcaCommands.LOOP_HOME_END_OP);
            var lim = BitConverter.GetBytes(m_stagesLimits[axis].UpperLimit);
            cmd.AddRange(lim);
            cmd.Add(1); // dir. to 1
            try
            {
                m_rs232CommunicationProvider.SendRecieve("O", 0, cmd.ToArray());
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
            }
        }

        /// <summary>
        /// A target outside the limits throws AtcaMotionControllerException before any send. A
        /// communication error during the send is only logged, so the caller cannot tell it apart
        /// from success.
        /// </summary>
        public void SetPosition(byte axis, double value)
        {
            var cmd = new List<byte>();
            cmd.Add(axis);
            cmd.Add(AtcaCommands.SET_POS_OP);
            var axisLimits = m_stagesLimits[axis];
            var valueInSteps = axisLimits.ConvertMM2Steps(value);
            if (axisLimits.IsInLimits((int) valueInSteps))
            {
                try
                {
                    var lim = BitConverter.GetBytes(valueInSteps);
                    cmd.AddRange(lim);
                    m_rs232CommunicationProvider.SendRecieve("O", 0, cmd.ToArray());
                }
                catch (RS232CommunicationProviderException ex)
                {
                    m_log.Log(ex);
                    return;
                }
            }
            else
            {
                throw new AtcaMotionControllerException($"Position: {valueInSteps} is out of limits. Lower Limit: {axisLimits.LowerLimit}, Upper Limit: {axisLimits.UpperLimit}");
            }
        }

        /// <summary>
        /// Reads the step count from reply bytes 1 to 4 and converts it with this axis's limits. A
        /// communication error returns 0.
        /// </summary>
        public double GetPosition(byte axis)
        {
            try
            {
                const int respLength = 4;
                var data =  m_rs232CommunicationProvider.SendRecieve("O", respLength, new byte[]{axis, AtcaCommands.GET_ABS_POS});
                var serializer = new Uint32DataSerializer(data, 1);
                serializer.Serialize();
                var dataInSteps = serializer.GetData();
                return m_stagesLimits[axis].ConvertSteps2MM(dataInSteps);
            }
            catch (RS232CommunicationProviderException ex)
            {
                m_log.Log(ex);
                return 0;
            }            
        }

        public double GetLowerLimitInMM(byte axis)
        {
            return m_stagesLimits[axis].GetLowerLimitInMM();
        }

        public double GetUpperLimitInMM(byte axis)
        {
            return m_stagesLimits[axis].GetUpperLimitInMM();
        }
    }
}
