/*
 * Drives a two-axis motion stage over RS232 by building short byte frames (an axis code, an opcode
 * from AtcaCommands, then any payload) and sending them with the "O" prefix through the base
 * class's communication provider. StageLimits converts millimetres to motor steps and back, and
 * holds each axis's travel range. The controller keeps one StageLimits per axis in a dictionary
 * keyed by axis code, built at construction from its constants. Moves are checked against that
 * range in steps before anything is sent, and readings come back as raw steps that are converted
 * with the same axis's factors. StageLimitsD does the same work in doubles, using a power-of-two
 * microstep factor, and can be reset after construction.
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
  /// Protocol constants: the opcode byte that follows the axis code in each frame, value bytes, and
  /// axis codes. BSQController sends the same opcodes with its own axis numbers.
  /// </summary>
  public class AtcaCommands
  {
    public const int FLOAT_SIGN_MFACTOR = 1000;
    public const byte GET_FW_VERSION = 0xFE;
    public const byte GET_STATUS_OP = 4;
    public const byte GET_TYPE_OP = 5;
    public const byte GET_FEATURES_OP = 6;
    public const byte STOP_ALL_OP = 7;
    public const byte SET_PARAM_OP = 8;
    public const byte SET_TYPE_OP = 9;
    public const byte GET_PARAM_OP = 12;
    public const byte SEND_CMD_OP = 16;
    public const byte HOME_OP = 20;
    public const byte LOOP_HOME_END_OP = 21;
    public const byte DWONLOAD_PARAMS_OP = 24;
    public const byte UPLOAD_PARAMS_OP = 28;
    public const byte GET_MEM_PRMS_OP = 32;
    public const byte SAVE_PARAMS_OP = 36;
    public const byte SET_CONFIG_OP = 44;
    public const byte SET_POS_OP = 48;
    public const byte GET_HOME_STATUS_OP = 52;
    public const byte SET_HOME_DATA_OP = 56;
    public const byte BOOTLOAD_OP = 0xFC;

    /// <summary>
    /// ABS_POS is the last byte of the LoopHomeEnd frame, after the 4-byte limit; GET_ABS_POS is
    /// sent as the opcode of a position query.
    /// </summary>
    public const byte ABS_POS = 0x01;
    public const byte GET_ABS_POS = 13;
    public const byte BEFORE_HOME_VAL = 0;
    public const byte AFTER_HOME_VAL = 1;
    public const byte HOME_SPEED_VAL = 2;
    public const byte SET_ABS = 0;
    public const byte SET_REL = 1;

    /// <summary>
    /// Axis codes go first in each frame and are the keys of the stage-limit dictionary; note that
    /// Y is 0x03 and Z is 0x02.
    /// </summary>
    public const byte AxisX = 0x01;
    public const byte AxisY = 0x03;
    public const byte AxisZ = 0x02;
  }

  /// <summary>
  /// Travel range of one axis in motor steps, plus the factors that turn millimetres into steps.
  /// The range runs from the given lower limit up to fullStepInMm * microsteps * stageLength,
  /// inclusive at both ends.
  /// </summary>
  public class StageLimits
  {
    private int m_lowerLimit;
    private int m_upperLimit;
    private readonly uint m_fullStepInMm;
    private readonly uint m_microsteps;
    private readonly uint m_stageLength;

    public StageLimits()
    {
    }

    /// <summary>
    /// For the X stage, 200 steps per mm, 1 microstep and 138 mm give an upper limit of 200 * 1 *
    /// 138 = 27600 steps; the product is computed in uint and then cast to int.
    /// </summary>
    public StageLimits(int lowerLimit, uint fullStepInMm, uint microsteps, uint stageLength)
    {
      m_lowerLimit = lowerLimit;
      m_upperLimit = (int)(fullStepInMm * microsteps * stageLength);
      m_fullStepInMm = fullStepInMm;
      m_microsteps = microsteps;
      m_stageLength = stageLength;
    }

    public int LowerLimit
    {
      get { return m_lowerLimit; }
    }

    public int UpperLimit
    {
      get { return m_upperLimit; }
    }

    /// <summary>
    /// Compares in steps, not millimetres, so callers convert with ConvertMM2Steps first.
    /// </summary>
    public bool IsInLimits(int value)
    {
      return ((value >= m_lowerLimit) && (value <= m_upperLimit));
    }

    /// <summary>
    /// Multiplies by steps per mm, and the cast truncates toward zero: 10.57 mm on X gives 2114
    /// steps, while 0.004 mm gives 0.8 and so 0.
    /// </summary>
    public uint ConvertMM2Steps(double value)
    {
      return (uint)(value * m_fullStepInMm * m_microsteps);
    }

    /// <summary>
    /// Inverse of ConvertMM2Steps, with no rounding: 2114 steps on X gives 2114 / 200 = 10.57 mm.
    /// </summary>
    public double ConvertSteps2MM(uint value)
    {
      return (value * 1.0) / (m_fullStepInMm * m_microsteps);
    }

    public double GetLowerLimitInMM()
    {
      return (LowerLimit * 1.0) / (m_fullStepInMm * m_microsteps);
    }

    /// <summary>
    /// Gives back the stage length, because the upper limit is that length times the same factor:
    /// 27600 / 200 = 138 mm for X.
    /// </summary>
    public double GetUpperLimitInMM()
    {
      return (UpperLimit * 1.0) / (m_fullStepInMm * m_microsteps);
    }
  }

  /// <summary>
  /// Double-valued counterpart of StageLimits whose microsteps argument is an exponent: the factor
  /// used is 2^(microsteps - 1). After the parameterless constructor every field is zero, so
  /// IsInLimits accepts only 0 until Reset is called.
  /// </summary>
  public class StageLimitsD
  {
    private double m_lowerLimit;
    private double m_upperLimit;
    private double m_fullStepInMm;
    private double m_microsteps;
    private double m_stageLength;

    public StageLimitsD()
    {
    }

    public StageLimitsD(double lowerLimit, double fullStepInMm, double microsteps, double stageLength)
    {
      m_lowerLimit = lowerLimit;
      // A microsteps value of 1 gives a factor of 1, and 3 gives a factor of 4.
      m_microsteps = Math.Pow(2, microsteps - 1);
      m_upperLimit = fullStepInMm * m_microsteps * stageLength;
      m_fullStepInMm = fullStepInMm;
      m_stageLength = stageLength;
    }

    /// <summary>
    /// Same computation as the constructor, fed with the integers BSQController reads from the
    /// device. Microsteps 4 gives a factor of 2^3 = 8, so 200 steps per mm over 100 mm gives an
    /// upper limit of 200 * 8 * 100 = 160000 steps.
    /// </summary>
    public void Reset(int lowerLimit, uint fullStepInMm, uint microsteps, uint stageLength)
    {
      m_lowerLimit = lowerLimit;
      m_microsteps = Math.Pow(2, microsteps - 1);
      m_upperLimit = fullStepInMm * m_microsteps * stageLength;
      m_fullStepInMm = fullStepInMm;
      m_stageLength = stageLength;
    }

    /// <summary>
    /// LowerLimit truncates the stored double to int, while UpperLimit keeps any fraction.
    /// </summary>
    public int LowerLimit
    {
      get { return (int)m_lowerLimit; }
    }

    public double UpperLimit
    {
      get { return m_upperLimit; }
    }

    public bool IsInLimits(double value)
    {
      return ((value >= m_lowerLimit) && (value <= m_upperLimit));
    }

    /// <summary>
    /// Uses the power-of-two factor: with 200 steps per mm and a factor of 8, 1.5 mm gives 2400
    /// steps.
    /// </summary>
    public uint ConvertMM2Steps(double value)
    {
      return (uint)(value * m_fullStepInMm * m_microsteps);
    }

    public double ConvertSteps2MM(uint value)
    {
      return (value * 1.0) / (m_fullStepInMm * m_microsteps);
    }

    public double GetLowerLimitInMM()
    {
      return (LowerLimit * 1.0) / (m_fullStepInMm * m_microsteps);
    }

    public double GetUpperLimitInMM()
    {
      return (UpperLimit * 1.0) / (m_fullStepInMm * m_microsteps);
    }
  }

  public class ATCAMotionController : RS232ControllerBase
  {

    #region consts
    /// <summary>
    /// X travel is 200 * 1 * 138 = 27600 steps; the Y constants below give 18 * 1 * 37 = 666 steps.
    /// </summary>
    private const int STAGE_X_Full_Steps_In_MM = 200;
    private const int STAGE_X_MicroSteps = 1;
    private const uint STAGE_X_LENGTH_MM = 138;

    private const int STAGE_Y_Full_Steps_In_MM = 18;
    private const int STAGE_Y_MicroSteps = 1;
    private const uint STAGE_Y_LENGTH_MM = 37;

    private const string AtcaInitResponse = "\rB";
    
    #endregion consts

    IRS232DataSerializationManager m_serializationManager;
    string m_sentCommand;

    private StageLimits m_xStageLimits;
    private StageLimits m_yStageLimits;
    /// <summary>
    /// Keyed by int, so the byte axis arguments of the public methods widen to match the keys.
    /// </summary>
    private Dictionary<int, StageLimits> m_stagesLimits;

    public event ReceivedPacketsEventHandler PacketsReceived;

    /// <summary>
    /// Limits come from the constants here rather than from the device, unlike BSQController.
    /// </summary>
    public ATCAMotionController(Logger log)
      : base(AtcaInitResponse, log)
    {
      m_log = log;
      m_stagesLimits = new Dictionary<int, StageLimits>();
      m_xStageLimits = new StageLimits(0, STAGE_X_Full_Steps_In_MM, STAGE_X_MicroSteps, STAGE_X_LENGTH_MM);
      // Any axis other than AxisX and AxisY throws KeyNotFoundException.
      m_stagesLimits.Add(AtcaCommands.AxisX, m_xStageLimits);
      m_yStageLimits = new StageLimits(0, STAGE_Y_Full_Steps_In_MM, STAGE_Y_MicroSteps, STAGE_Y_LENGTH_MM);
      m_stagesLimits.Add(AtcaCommands.AxisY, m_yStageLimits);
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
    /// Asks AxisX for its firmware version with GET_FW_VERSION and expects a 4-byte reply, which
    /// FloatDataSerializer decodes into the returned string.
    /// </summary>
    public override string GetControllerVersion()
    {
      FloatDataSerializer fds = new FloatDataSerializer(
        m_rs232CommunicationProvider.SendCommandAndTakeData("O", // first byte
        4, // number of bytes received
        AtcaCommands.AxisX,       // axis
        AtcaCommands.GET_FW_VERSION // command
        ), 
        1);

      fds.Serialize();
      return fds.GetSerializationString();
    }

    protected override void PrepareAndSendCommand(string response, params byte[] command)
    {

    }

    /// <summary>
    /// Queries the given axis. A nonzero status word is read as stopped.
    /// </summary>
    public bool IsStopped(byte axis)
    {
      // The reply is 2 bytes, decoded as one ushort.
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

    /// <summary>
    /// Sends the 2-byte frame [axis, HOME_OP] without any limit lookup, so it also accepts axis
    /// codes that have no stage limits, such as AxisZ.
    /// </summary>
    public void GoHome(byte axis)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add(axis);
      byteList.Add(AtcaCommands.HOME_OP);
      m_rs232CommunicationProvider.TryToSendCommand("O",
        byteList.ToArray());
    }

    /// <summary>
    /// The frame is axis, LOOP_HOME_END_OP, the axis's upper limit as a 4-byte int in machine byte
    /// order, then ABS_POS: 7 bytes. For X on a little-endian machine, 27600 goes out as D0 6B 00
    /// 00.
    /// </summary>
    public void LoopHomeEnd(byte axis)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add(axis);
      byteList.Add(AtcaCommands.LOOP_HOME_END_OP);
      byte[] upperLimitBytes = BitConverter.GetBytes(m_stagesLimits[axis].UpperLimit);
      byteList.AddRange(upperLimitBytes);
      byteList.Add(AtcaCommands.ABS_POS);
      m_rs232CommunicationProvider.TryToSendCommand("O",
      byteList.ToArray());
    }

    /// <summary>
    /// Converts millimetres to steps, checks the steps against the axis range, then sends [axis,
    /// SET_POS_OP, 4 step bytes]. On X, 50 mm becomes 10000 steps and is sent; 150 mm becomes
    /// 30000, which is above 27600, so the exception is thrown and nothing is sent.
    /// </summary>
    public void SetPosition(byte axis, double value)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add(axis);
      byteList.Add(AtcaCommands.SET_POS_OP);
      StageLimits axisLimits = m_stagesLimits[axis];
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
        // The message reports the position and both limits in steps, not millimetres.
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
      // The 4-byte reply is a step count: 10000 on X divided by 200 steps per mm gives 50 mm, and
      // 333 on Y divided by 18 gives 18.5 mm.
      dataSerializer.Serialize();
      uint stepsPosition = dataSerializer.GetData();
      double position = m_stagesLimits[axis].ConvertSteps2MM(stepsPosition);
      return position;
    }

    /// <summary>
    /// Both axes are built with a lower limit of 0, so this returns 0.0; the upper limit below is
    /// 138 mm for X and 37 mm for Y.
    /// </summary>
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
