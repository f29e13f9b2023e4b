/*
 * Talks to a board over RS232. Each command is a byte array whose first element is a
 * BralaniaCommands code, sent with the "O" prefix, and replies arrive as packets on the serial
 * port's receive event. DataRecievedHandler reads each packet's type byte, waits until the packet
 * stops growing, hands the bytes to BralaniaDataSerializationManager and compares two counters in
 * the packet; when they match, it starts serialization on a new thread. The manager keeps one
 * serializer per data type under a lock and forwards that serializer's SerializationReady event to
 * the handler given to the controller's constructor. Every packet also raises PacketsReceived with
 * the name of the last command sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using Talvovik.Common.Utils;

namespace RS232CommuicationProviders
{
  public class BRALANIAController : RS232ControllerBase
  {
    const string BralaniaInitResponse = "\rA";
    /// <summary>
    /// Milliseconds without a new byte that end a packet; the board sends its packets further apart.
    /// </summary>
    const int PacketEndSilence = 20;
    IRS232DataSerializationManager m_serializationManager;
    SerializationFinishedEventHandler m_serializationManager_SerializationReady;
    string m_sentCommand;

    public event ReceivedPacketsEventHandler PacketsReceived;

    /// <summary>
    /// The given handler is subscribed to the manager's SerializationReady, so it receives each
    /// finished serializer together with its data type.
    /// </summary>
    public BRALANIAController(SerializationFinishedEventHandler serializationManagerSerializationReady, Logger log)
      : base(BralaniaInitResponse, log) 
    {
      m_serializationManager_SerializationReady = serializationManagerSerializationReady;

      m_log = log;
      m_serializationManager = new BralaniaDataSerializationManager();
      m_serializationManager.SerializationReady += m_serializationManager_SerializationReady;
    }

    private void DataRecievedHandler(object sender, SerialDataReceivedEventArgs e)
    {
      if (m_rs232CommunicationProvider.Connected)
      {
        try
        {
          byte[] buffer = new byte[1];
          // This first byte is either an ACK, which ends handling, or the data type later passed
          // to AddData.
          m_rs232CommunicationProvider.ComPort.Read(buffer, 0, 1);
          if (buffer[0] == RS232CommunicationProvider.ACK)
            return;

          // A packet may arrive in pieces: its rest is awaited until no byte has come for
          // PacketEndSilence ms, and the buffer is sized from what has arrived by then.
          int received;
          // For example, 10 bytes waiting, then still 10 after 20 ms, ends the loop, while 10 then
          // 25 repeats it. Bytes arriving after the last check stay in the port for the next
          // event.
          do
          {
            received = m_rs232CommunicationProvider.ComPort.BytesToRead;
            Thread.Sleep(PacketEndSilence);
          } while (m_rs232CommunicationProvider.ComPort.BytesToRead != received);
          byte[] buff = new byte[received];
          
          if (m_rs232CommunicationProvider.ComPort.IsOpen)
          {
            m_rs232CommunicationProvider.ComPort.Read(buff, 0, buff.Length);
          }
          
          // Data is stored before the counters are read, so a packet shorter than 5 bytes still
          // reaches the manager; BitConverter then throws, and the catch discards the rest of the
          // input without raising PacketsReceived.
          m_serializationManager.AddData(buff, buffer[0]);
          
          // Reads two ushorts, at byte 1 and byte 3, in machine byte order; when they are equal,
          // for example 3 and 3, the packet counts as the last one.
          ushort n = CreateUint16FromBufferPos(buff, 1);
          ushort k = CreateUint16FromBufferPos(buff, 3);
          if (IsTheLastPacket(n, k))
          {
            m_serializationManager.SignalReadyForSerialization();
          }

          // Raised for every packet, last or not, carrying the text recorded by
          // PrepareAndSendCommand.
          OnReceivedPacketsEvent(new ReceivedPacketsEventArgs(m_sentCommand, n, k));
        }
        catch (Exception ex)
        {
          // Any failure is logged when a logger exists, and the port's input is discarded,
          // dropping any partial packet.
          if (m_log != null)
            m_log.Log(ex);
          m_rs232CommunicationProvider.ComPort.DiscardInBuffer();
        }
      }
    }

    protected void OnReceivedPacketsEvent(ReceivedPacketsEventArgs args)
    {
      if (PacketsReceived != null)
      {
        PacketsReceived(args);
      }
    }

    private static bool IsTheLastPacket(byte[] buff)
    {
      return CreateUint16FromBufferPos(buff, 1) == CreateUint16FromBufferPos(buff, 3);
    }

    private static bool IsTheLastPacket(ushort numOfPackets, ushort numOfPacket)
    {
      return numOfPackets == numOfPacket;
    }

    protected static ushort CreateUint16FromBufferPos(byte[] inBuffer, int position)
    {
      return BitConverter.ToUInt16(inBuffer, position);
    }

    public void SetGain(byte gainValue)
    {
      PrepareAndSendCommand("O",
        BralaniaCommands.SET_GAIN,
        gainValue);
    }
    public void SetReadyToDataAcquisition() 
    {
      PrepareAndSendCommand("O",
        BralaniaCommands.START_READY,
        0);
    }
    public void SetLinesNumber(byte value) 
    {
      PrepareAndSendCommand("O",
        BralaniaCommands.SET_LINES_NUM,
        value);
    }
    public void SetPercentOfPeaks(byte value)
    {
      PrepareAndSendCommand("O",
        BralaniaCommands.SET_PERCENT_OF_PEAKS,
        value);
    }
    /// <summary>
    /// BitConverter gives the ushort in machine byte order, so on a little-endian machine 300 goes
    /// out as 0x2C then 0x01.
    /// </summary>
    public void SetDilute(ushort value)
    {
      byte[] byteDilute = BitConverter.GetBytes(value);
      PrepareAndSendCommand("O",
        BralaniaCommands.SET_DILUTE,
        byteDilute[0], 
        byteDilute[1]);
    }

    public void StopAcquisition()
    {
      PrepareAndSendCommand("O", 
        BralaniaCommands.STOP_ACQUISITION, 
        0);
    }

    public void GetDataReferenceSignal()
    {
      PrepareAndSendCommand("O", 
        BralaniaCommands.GET_REF2, 
        0);
    }

    /// <summary>
    /// The frame is the command byte, the sensor index widened to 2 bytes, and a 2-byte threshold:
    /// 5 bytes in all. On a little-endian machine, sensor 3 with threshold 100 gives [9, 3, 0, 100,
    /// 0], or a first byte of 10 for single-peak data.
    /// </summary>
    public void GetRawData(bool singlePeakData, byte sensorIndex, ushort dataThreshold)
    {
      List<byte> byteList = new List<byte>();

      if (!singlePeakData)
        byteList.Add(BralaniaCommands.GET_RAW_DATA);
      else
        byteList.Add(BralaniaCommands.GET_SINGLE_PEAK_RAW_DATA);

      byteList.AddRange(BitConverter.GetBytes((Int16)sensorIndex));
      byteList.AddRange(BitConverter.GetBytes(dataThreshold));

      PrepareAndSendCommand("O", byteList.ToArray());
    }

    /// <summary>
    /// Same layout as GetRawData with a 2-byte trigger value between index and threshold: 7 bytes.
    /// </summary>
    public void GetSingleSensorRawData(byte sensorIndex, ushort triggerVal, ushort dataThreshold)
    {
      List<byte> byteList = new List<byte>();
      byteList.Add(BralaniaCommands.GET_SINGLE_SENSOR_RAW_DATA);
      byteList.AddRange(BitConverter.GetBytes((Int16)sensorIndex));
      byteList.AddRange(BitConverter.GetBytes(triggerVal));
      byteList.AddRange(BitConverter.GetBytes(dataThreshold));

      PrepareAndSendCommand("O", byteList.ToArray());
    }

    public void GetTestValue() 
    {
      PrepareAndSendCommand("O", 
        BralaniaCommands.TEST_VALUE, 
        0);
    }
    protected override void SetDataReceivedHandler()
    {
      m_serialDataReceivedEventHandler = new 
        SerialDataReceivedEventHandler(DataRecievedHandler);
    }

    /// <summary>
    /// The reply is not awaited here and can only come in through DataRecievedHandler; this method
    /// always returns an empty string.
    /// </summary>
    public override string GetControllerVersion()
    {
      PrepareAndSendCommand("O", // first byte
        BralaniaCommands.GET_FW_VERSION,
        0 // kind of answer
        );
      return "";
    }

    /// <summary>
    /// command[0] is taken as the code, so an empty array throws IndexOutOfRangeException before
    /// anything is sent; codes the switch does not list are recorded with an empty name.
    /// </summary>
    protected override void PrepareAndSendCommand(string response, params byte[] command)
    {
      int commandCode = command[0];
      m_sentCommand = "Last Sent Command: " + BralaniaCommands.ConvertValueToCommandName(commandCode);
      m_rs232CommunicationProvider.TryToSendCommand(response, command);
    }
  }

  public class BralaniaCommands
  {
    public const byte TEST_VALUE = 33;
    public const byte STOP_ACQUISITION = 0;
    public const byte START_READY = 1;
    public const byte GET_REF2 = 2;
    public const byte SET_DILUTE = 3;
    public const byte SET_GAIN = 4;
    public const byte SET_LINES_NUM = 5;
    public const byte TIME_STAMP_DATA = 6;
    public const byte OVERALL_SPEED_DATA = 7;
    public const byte GET_FW_VERSION = 8;
    public const byte GET_RAW_DATA = 9;
    public const byte GET_SINGLE_PEAK_RAW_DATA = 10;
    public const byte GET_SINGLE_SENSOR_RAW_DATA = 11;
    public const byte SET_PERCENT_OF_PEAKS = 12;

    public const byte TIME_STAMP_DATA_FORMAT = 0x0;
    public const byte OVERALL_SPEED_DATA_FORMAT = 0x1;
    public const byte RAW_DATA_FORMAT = 0x2;


    /// <summary>
    /// Unlisted codes give an empty string.
    /// </summary>
    public static string ConvertValueToCommandName(int value)
    {
      string retString = "";
      switch (value)
      {
        case TEST_VALUE:
          retString = "TEST_VALUE";
          break;
        case STOP_ACQUISITION:
          retString = "STOP_ACQUISITION";
          break;
        case START_READY:
          retString = "START_READY";
          break;
        case GET_REF2:
          retString = "GET_REF2";
          break;
        case SET_DILUTE:
          retString = "SET_DILUTE";
          break;
        case SET_GAIN:
          retString = "SET_GAIN";
          break;
        case SET_LINES_NUM:
          retString = "SET_LINES_NUM";
          break;
        case SET_PERCENT_OF_PEAKS:
          retString = "SET_PERCENT_OF_PEAKS";
          break;
        case TIME_STAMP_DATA:
          retString = "TIME_STAMP_DATA";
          break;
        case OVERALL_SPEED_DATA:
          retString = "OVERALL_SPEED_DATA";
          break;
        case GET_FW_VERSION:
          retString = "GET_FW_VERSION";
          break;
        case GET_RAW_DATA:
          retString = "GET_RAW_DATA";
          break;
        case GET_SINGLE_PEAK_RAW_DATA:
          retString = "GET_SINGLE_PEAK_RAW_DATA";
          break;
        case GET_SINGLE_SENSOR_RAW_DATA:
          retString = "GET_SINGLE_SENSOR_RAW_DATA";
          break;
      }
      return retString;
    }
  }

  

  /// <summary>
  /// Collects packet data for the current data type and serializes it off the serial thread.
  /// m_syncObject guards the current serializer, so AddData from the receive handler,
  /// RunSerialization on a worker thread and GetSerializedString from callers run one at a time.
  /// </summary>
  public class BralaniaDataSerializationManager : IRS232DataSerializationManager
  {
    private byte m_currentDataType = 0xff; // sure no one uses 0xff.
    public event SerializationFinishedEventHandler SerializationReady;

    IBralaniaAtcaSerializer m_currentSerializer;
    object m_syncObject;
    Thread m_thread;

    public BralaniaDataSerializationManager()
    {
      m_syncObject = new object();
    }

    /// <summary>
    /// A change of data type unsubscribes from the current serializer and makes a new one through
    /// BralaniaSerializersCreator; packets of the same type keep adding to the existing one. The
    /// 0xff start value makes the first call with any other type create one.
    /// </summary>
    public void AddData(byte[] data, byte dataType)
    {
      lock (m_syncObject)
      {
        if (m_currentDataType != dataType)
        {
          if (m_currentSerializer != null)
            m_currentSerializer.SerializationReady -= CurrentSerializerSerializationReady;

          m_currentDataType = dataType;
          m_currentSerializer = BralaniaSerializersCreator.CreateBralaniaSerializer(m_currentDataType);

          m_currentSerializer.SerializationReady += CurrentSerializerSerializationReady;
        }
        m_currentSerializer.AddData(data, m_currentDataType);
      }
    }

    /// <summary>
    /// Passes the finished serializer and its type on to the manager's subscribers, when any are
    /// attached.
    /// </summary>
    void CurrentSerializerSerializationReady(IBralaniaAtcaSerializer dataSerializer, byte dataType)
    {
      if (SerializationReady != null)
      {
        SerializationReady(dataSerializer, dataType);
      }
    }

    /// <summary>
    /// Only BralaniaDataSerializationException is caught and written to the console; other
    /// exceptions leave the method.
    /// </summary>
    public void RunSerialization()
    {
      lock (m_syncObject)
      {
        if (m_currentSerializer != null)
        {
          try
          {
            m_currentSerializer.Serialize();
          }
          catch (BralaniaDataSerializationException ex)
          {
            Console.WriteLine(ex);
          }
        }
      }
    }

    /// <summary>
    /// Returns null until the first AddData has created a serializer.
    /// </summary>
    public string GetSerializedString()
    {
      lock (m_syncObject)
      {
        string serializedString = null;
        if (m_currentSerializer != null)
        {
          serializedString = m_currentSerializer.ToString();
        }
        return serializedString;
      }
    }

    /// <summary>
    /// Starts a new thread on each call, and m_thread keeps only the latest one; the lock in
    /// RunSerialization makes threads started close together run one after another.
    /// </summary>
    public void SignalReadyForSerialization()
    {
      m_thread = new Thread(RunSerialization);
      m_thread.Start();
    }
  }
}
