/*
 * Controls a device with a main stage and an ND-filter axis over RS232, sending AtcaCommands
 * opcodes with the axis numbers from BSQcommands and the "O" prefix. Each axis has a StageLimitsD
 * that starts empty and is filled only by GetFeatures, which asks both axes for length, microstep
 * setting and full steps per mm. Until GetFeatures has run, every range is 0 to 0: SetPosition
 * throws for any nonzero step count, and GetPosition divides by a zero factor. Solonoide drives a
 * solenoid with its own opcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using Talvovik.Common.Utils;

namespace RS232CommuicationProviders
{
  /// <summary>
  /// Axis numbers here are 1 and 2, not the AtcaCommands axis codes; SOLONOIDE_OP is sent after a
  /// 0/1 state byte.
  /// </summary>
  public class BSQcommands
  {
    public const byte SOLONOIDE_OP = 0x40;
    public const byte mainStage = 1;
    public const byte ndFilter = 2;
  }

  public class BSQController : RS232ControllerBase
  {
    const string BSQInitResponse = "\rE";
    IRS232DataSerializationManager m_serializationManager;
    string m_sentCommand;

    private StageLimitsD m_xStageLimits;
    private StageLimitsD m_yStageLimits;
    private Dictionary<int, StageLimitsD> m_stagesLimits;
    /// <summary>
    /// Replaced by the array last passed to GetFeatures, which fills only the first two entries.
    /// </summary>
    private StageFeatures[] sfa = new StageFeatures[3];

    public event ReceivedPacketsEventHandler PacketsReceived;

    public BSQController(Logger log)
      : base(BSQInitResponse, log)
    {
      m_log = log;
      m_stagesLimits = new Dictionary<int, StageLimitsD>();

      m_xStageLimits = new StageLimitsD();
      m_stagesLimits.Add(BSQcommands.mainStage, m_xStageLimits);

      m_yStageLimits = new StageLimitsD();
      m_stagesLimits.Add(BSQcommands.ndFilter, m_yStageLimits);
    }

    private void DataRecievedHandler(object sender, SerialDataReceivedEventArgs e)
    {
      if (m_rs232CommunicationProvider.Connected)
      {
        try
        {
          byte[] buffer = new byte[1];
          m_rs232CommunicationProvider.ComPort.Read(buffer, 0, 1);
          if (buffer[0] == RS232CommunicationProvider.ACK)
            return;

          byte[] buff = new byte[m_rs232CommunicationProvider.ComPort.BytesToRead];
          if (m_rs232CommunicationProvider.ComPort.IsOpen)
          {
            m_rs232CommunicationProvider.ComPort.Read(buff, 0, buff.Length);
          }
        }
        catch (Exception ex)
        {
          if (m_log != null)
            m_log.Log(ex);
          m_rs232CommunicationProvider.ComPort.DiscardInBuffer();
        }
      }
    }

    protected override void SetDataReceivedHandler()
    {
      m_serialDataReceivedEventHandler = null;
    }

    /// <summary>
    /// Queries the main stage's firmware version and formats the decoded number with two decimals
    /// and current-culture group separators, so 1.5 becomes "1.50".
    /// </summary>
    public override string GetControllerVersion()
    {
      FloatDataSerializer fds = new FloatDataSerializer(
        m_rs232CommunicationProvider.SendCommandAndTakeData("O", // first byte
        4, // number of bytes received
        BSQcommands.mainStage,       // axis
        AtcaCommands.GET_FW_VERSION    // command
        ), 1);
      fds.Serialize();
      return fds.GetData().ToString("N2");
    }

    /// <summary>
    /// Sends GET_FEATURES_OP to each axis in turn. Each 6-byte reply holds three ushorts: length in
    /// mm, microstep setting, then full steps per mm. The values go into sfa[0] and sfa[1] and
    /// reset the matching StageLimitsD, so sfa needs at least two elements; this object then keeps
    /// the caller's array.
    /// </summary>
    public void GetFeatures(StageFeatures[] sfa)
    {
      StageFeatures sf;
      UShortArraySerializer uasr = new UShortArraySerializer(
        m_rs232CommunicationProvider.SendCommandAndTakeDataNoBug("O", // first byte
        6, // number of bytes received
        BSQcommands.mainStage,       // axis
        AtcaCommands.GET_FEATURES_OP    // command
        ), 0);
      uasr.Serialize();
      sf.lengthMM = uasr.GetData()[0];
      sf.microSteps = uasr.GetData()[1];
      sf.fullStepsInMM = uasr.GetData()[2];
      // sf is a struct (its fields are set without new), so storing it here copies the first
      // axis's values before sf is refilled for the second axis.
      sfa[0] = sf;
      m_xStageLimits.Reset(0, sf.fullStepsInMM, sf.microSteps, sf.lengthMM);

      uasr = new UShortArraySerializer(
        m_rs232CommunicationProvider.SendCommandAndTakeDataNoBug("O", // first byte
        6, // number of bytes received
        BSQcommands.ndFilter,       // axis
        AtcaCommands.GET_FEATURES_OP    // command
            ), 0);
      uasr.Serialize();
      sf.lengthMM = uasr.GetData()[0];
      sf.microSteps = uasr.GetData()[1];
      sf.fullStepsInMM = uasr.GetData()[2];
      sfa[1] = sf;
      m_yStageLimits.Reset(0, sf.fullStepsInMM, sf.microSteps, sf.lengthMM);
      this.sfa = sfa;
    }

    protected override void PrepareAndSendCommand(string response, params byte[] command)
    {

    }

    /// <summary>
    /// The frame is [state, SOLONOIDE_OP], with 1 for up and 0 for down in place of an axis byte.
    /// </summary>
    public void Solonoide(bool up)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add((byte)(up ? 1 : 0));
      byteList.Add(BSQcommands.SOLONOIDE_OP);
      m_rs232CommunicationProvider.TryToSendCommand("O",
        byteList.ToArray());
    }

    public bool IsStopped(byte axis)
    {
      UShortDataSerializer dataSerializer = new UShortDataSerializer(
      m_rs232CommunicationProvider.SendCommandAndTakeData("O", // first byte
      2, // number of bytes received
      new byte[] { 
        axis, // axis
        AtcaCommands.GET_STATUS_OP   // command
        }
      ), 1);
      dataSerializer.Serialize();
      return (dataSerializer.GetData()) != 0;
    }

    public void GoHome(byte axis)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add(axis);
      byteList.Add(AtcaCommands.HOME_OP);
      m_rs232CommunicationProvider.TryToSendCommand("O",
        byteList.ToArray());
    }

    public void LoopHomeEnd(byte axis)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add(axis);
      byteList.Add(AtcaCommands.LOOP_HOME_END_OP);
      // UpperLimit is a double here, so BitConverter yields 8 bytes and the frame is 11 bytes
      // long, not the 7 bytes sent by ATCAMotionController.
      byte[] upperLimitBytes = BitConverter.GetBytes(m_stagesLimits[axis].UpperLimit);
      byteList.AddRange(upperLimitBytes);
      byteList.Add(AtcaCommands.ABS_POS);
      m_rs232CommunicationProvider.TryToSendCommand("O",
        byteList.ToArray());
    }

    /// <summary>
    /// Same check as ATCAMotionController, but using the power-of-two factor read from the device;
    /// the int step count widens to double for IsInLimits.
    /// </summary>
    public void SetPosition(byte axis, double value)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add(axis);
      byteList.Add(AtcaCommands.SET_POS_OP);
      StageLimitsD axisLimits = m_stagesLimits[axis];
      uint position = axisLimits.ConvertMM2Steps(value);
      if (axisLimits.IsInLimits((int)position))
      {
        byte[] positionBytes = BitConverter.GetBytes(position);
        byteList.AddRange(positionBytes);
        m_rs232CommunicationProvider.TryToSendCommand("O",
          byteList.ToArray());
      }
      else
      {
        throw new AtcaMotionControllerException(
          String.Format(
            "Position: {0} is out of limits. Lower Limit: {1}, Upper Limit: {2}",
            position,
            axisLimits.LowerLimit,
            axisLimits.UpperLimit
          )
        );
      }
    }

    public double GetPosition(byte axis)
    {
      // Reads the given axis and converts using its limits.
      Uint32DataSerializer dataSerializer = new Uint32DataSerializer(
      m_rs232CommunicationProvider.SendCommandAndTakeData("O", // first byte
      4, // number of bytes received
      new byte[] { 
        axis, // axis
        AtcaCommands.GET_ABS_POS   // command
        }
      ), 1);
      // The step count is divided by full steps per mm times 2^(microsteps - 1) for that axis.
      dataSerializer.Serialize();
      uint stepsPosition = dataSerializer.GetData();
      return m_stagesLimits[axis].ConvertSteps2MM(stepsPosition);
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
