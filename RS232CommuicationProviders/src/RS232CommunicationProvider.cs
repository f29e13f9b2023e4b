/*
 * Drives a serial controller over a binary protocol: it opens a port at 115200 baud, 8 data bits,
 * no parity and two stop bits, probes it, and then exchanges checksummed command packets. A port
 * is chosen either by name or by scanning every name from ComPortUtils until one answers the
 * probe, and CloseSerialPort resets the state to the "Auto" name. SendCommand sends raw bytes plus
 * a checksum, while TryToSendCommand and SendRecieve frame them as length, command, checksum and
 * wait for an ACK character before reading any data reply. SendCommand, the data-taking methods
 * and SendRecieve serialize on m_syncObject, and the latter three reopen the port on failure and
 * recurse with a longer response string that caps the retries. Data arriving outside these calls
 * goes to the constructor's handler, which is attached once the probe succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Talvovik.Common.Utils;
using Talvovik.Common.EnumSerialPorts;
using Talvovik.Common.ManagementUtils;
using System.Text;
using System.Threading;

namespace RS232CommuicationProviders
{
    public class RS232CommunicationProvider
    {
        protected const int BAUD_RATE = 115200;

        /// <summary>
        /// Read timeout in milliseconds while probing a freshly opened port, so that a silent port
        /// fails fast in an auto scan. OpenSerialPort raises it to READ_TIMEOUT only after the
        /// probe succeeds.
        /// </summary>
        protected const int OPEN_PORT_READ_TIMEOUT = 50;
        protected const int READ_TIMEOUT = 4000;
        protected const int WRITE_TIMEOUT = 1000;
        /// <summary>
        /// Pause in milliseconds between writing a command and reading its reply.
        /// </summary>
        protected const int MESSAGES_TIMEOUT = 25;
        protected const int SYNC_ATTEMPTS = 15;
        /// <summary>
        /// Attempts per phase: ACK waits in TryToSendCommandAndSync and SendRecieve, and checksum
        /// reads in the data-taking methods.
        /// </summary>
        protected const int RESEND_ATTEMPTS = 3;
        /// <summary>
        /// Read as the ASCII character 'O', this is the ReadTo terminator that follows a framed
        /// command.
        /// </summary>
        public const byte ACK = 0x4F;
        public const byte SYNC_COMMAND = 0x0D;
        public const ushort TAKE_DATA = 0xB404;
        public const ushort GIVE_DATA = 0xB004;
        private SerialPort m_com;
        private bool m_connected;
        private object m_syncObject;
        /// <summary>
        /// Copy of the bytes most recently sent by SendCommand, TryToSendCommand or SendRecieve,
        /// checksum included.
        /// </summary>
        protected byte[] m_lastCommandSent;
        private string m_portName;
        private Logger m_log;
        readonly private SerialDataReceivedEventHandler m_serialDataReceivedEventHandler;
        /// <summary>
        /// Terminator that the probe in CheckResponse waits for.
        /// </summary>
        private string m_initResponse;
        /// <summary>
        /// A null or empty initResponse becomes "\r", so CheckResponse always has a non-empty
        /// terminator to read to. No port is opened here.
        /// </summary>
        public RS232CommunicationProvider(SerialDataReceivedEventHandler serialDataReceivedEventHandler, string initResponse, Logger log = null)
        {
            this.m_serialDataReceivedEventHandler = serialDataReceivedEventHandler;
            m_initResponse = initResponse;
            if (String.IsNullOrEmpty(initResponse))
            {
                m_initResponse = "\r";
            }
            this.m_log = log;
            this.m_syncObject = new object();
            this.m_connected = false;
        }

        public string PortName { get { return m_portName; } }
        /// <summary>
        /// This reflects whether a port object exists, not m_connected. CloseSerialPort drops it.
        /// </summary>
        public bool Connected { get { return m_com != null; } }
        /// <summary>
        /// Null while closed, and a new object after every reopen, so a reference held by a caller
        /// can go stale.
        /// </summary>
        public SerialPort ComPort { get { return m_com; } }

        /// <summary>
        /// The value "Auto" makes OpenSerialPortOrAuto scan all ports, and CloseSerialPort restores
        /// it as the port name.
        /// </summary>
        string m_origPortName = "Auto";


        /// <summary>
        /// Names from the last PopulatePorts call, in the order the scan tries them.
        /// </summary>
        IEnumerable<string> m_portNames;

        int m_selectedPortIndex = -1;


        /// <summary>
        /// Always starts an auto scan, whatever port was used before. A failed scan throws rather
        /// than returning false.
        /// </summary>
        public bool InitRs232Provider()
        {
            OpenSerialPortOrAuto(m_origPortName);
            return m_connected;
        }
        /// <summary>
        /// Handlers are detached and the port is closed only when the port is open. In every case
        /// the port object is dropped, the name goes back to "Auto" and m_connected is cleared.
        /// </summary>
        public void CloseSerialPort()
        {
            if (m_com != null)
            {
                if (m_com.IsOpen)
                {
                    m_com.ErrorReceived -= m_errorReceivedEventHandler;
                    m_com.DataReceived -= m_serialDataReceivedEventHandler;
                    m_com.Close();
                }
                m_com = null;
            }
            m_portName = m_origPortName;
            m_connected = false;

        }
        /// <summary>
        /// Logs the serial error type when a logger was given; nothing else reacts to port errors.
        /// </summary>
        void m_errorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e)
        {
            if (m_log != null)
                m_log.Log(Logger.Severity.Error, e.EventType.ToString());
        }

        /// <summary>
        /// Assigns a new port object to m_com before opening it, so after a failure m_com still
        /// holds that port until CloseSerialPort clears it. Progress and errors go to the log
        /// parameter, not m_log.
        /// </summary>
        public void OpenSerialPort(string portName, ILog log)
        {
            try
            {
                m_com = new SerialPort(portName, BAUD_RATE, Parity.None, 8, StopBits.Two);
                // Short timeout only for the probe below.
                m_com.ReadTimeout = OPEN_PORT_READ_TIMEOUT;
                m_com.WriteTimeout = WRITE_TIMEOUT;
                m_com.ErrorReceived += m_errorReceivedEventHandler;


                m_com.Handshake = Handshake.None;
                m_com.Encoding = Encoding.ASCII;


                // Mono does not implement the threshold (its accessors throw); 1 is its default anyway.
                if (Type.GetType("Mono.Runtime") == null)
                    m_com.ReceivedBytesThreshold = 1;

                // Open failures and probe timeouts both end in the catch below, wrapped in
                // RS232CommunicationProviderException.
                m_com.Open();
                m_portName = portName;
                if (log != null)
                    log.Log(Logger.Severity.Info, string.Format("*******  Before Check Response of Port: {0}", portName));
                // A ReadTo timeout here rejects the port. The probe runs before DataReceived is
                // attached, so its reply is not passed to the handler.
                CheckResponse();

                m_com.DataReceived += m_serialDataReceivedEventHandler;
                // Mono never raises DataReceived: there the handler is called from a polling thread.
                if (m_serialDataReceivedEventHandler != null && Type.GetType("Mono.Runtime") != null)
                    StartDataReceivedPolling(m_com);
                if (log != null)
                    log.Log(Logger.Severity.Info, string.Format("*******  After Check Response of Port: {0}", portName));
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Log(ex);

                throw new RS232CommunicationProviderException(ex);
            }

            // Reached only on success: replies after the probe may take up to four seconds.
            m_com.ReadTimeout = READ_TIMEOUT;

        }
        /// <summary>
        /// Calls the DataReceived handler, one call at a time, whenever bytes wait in the port, until
        /// the port is closed or replaced.
        /// </summary>
        private void StartDataReceivedPolling(SerialPort port)
        {
            // The handler gets the port as sender and null event args, so on this path it must not
            // read the args.
            Thread poller = new Thread(() =>
            {
                try
                {
                    while (m_com == port && port.IsOpen)
                    {
                        if (port.BytesToRead > 0)
                            m_serialDataReceivedEventHandler(port, null);
                        else
                            Thread.Sleep(5);
                    }
                }
                catch (Exception)
                {
                    // The port was closed under the poller.
                }
            });
            // A background thread does not keep the process alive.
            poller.IsBackground = true;
            poller.Start();
        }

        /// <summary>
        /// m_connected is set only here; the reconnects inside the exchange methods call
        /// OpenSerialPort directly and leave it unchanged.
        /// </summary>
        public void OpenSerialPortOrAuto(string portName)
        {
            if (portName == "Auto")
            {
                // Refreshes m_portNames so that ports attached since the last scan are tried.
                PopulatePorts();

                bool foundController = false;

                var sb = new StringBuilder();
                // Ports are tried in list order and the first that opens and passes the probe is
                // kept; each failure closes that port before the next try.
                foreach (var portname in m_portNames)
                {
                    // Every tried name is recorded, so the error lists all failed ports, e.g.
                    // "COM3 COM4 ".
                    sb.Append(portname).Append(" ");
                    try
                    {
                        OpenSerialPort(portname, m_log);
                        m_portName = portname;
                        foundController = true;
                        m_connected = true;
                        break;
                    }
                    catch
                    {
                        CloseSerialPort();
                    }
                }
                if (!foundController)
                {
                    // An empty port list also ends here, with an empty name list.
                    throw new RS232CommunicationProviderException(string.Format("Can't find automatically IBL2403 controller in any of the following COM ports: {0}", sb.ToString()));
                }
            }
            else
            {
                // A named port gets one attempt. On failure CloseSerialPort resets the name to
                // "Auto", and the caller gets an RS232CommunicationProviderException wrapping the
                // one from OpenSerialPort.
                try
                {
                    OpenSerialPort(portName, m_log);
                    m_portName = portName;
                    m_connected = true;
                }
                catch (Exception ex)
                {
                    CloseSerialPort();
                    if (m_log != null)
                        m_log.Log(Logger.Severity.Error, string.Format("Failed to connect with com port: {0}", portName));
                    throw new RS232CommunicationProviderException(ex);
                }
            }
        }
        /// <summary>
        /// The cast holds because ComPortUtils.PopulateComPorts returns a List&lt;string&gt;, and
        /// the caller gets the same list that the scan uses.
        /// </summary>
        public List<string> PopulatePorts()
        {

            m_portNames = ComPortUtils.PopulateComPorts();

            return (List<string>)m_portNames;
        }



        /// <summary>
        /// Sends the bytes 0xFF, 0xFF (the command plus its checksum) and waits up to
        /// OPEN_PORT_READ_TIMEOUT for the init response. An override must throw to reject a port,
        /// because OpenSerialPort relies on exceptions.
        /// </summary>
        protected virtual void CheckResponse()
        {
            SendCommand(m_initResponse,0xFF);
        }


        /// <summary>
        /// The response string is used only as a retry counter here: each reconnect appends "1", so
        /// at most one resend follows the first failure. The exception is thrown to the caller
        /// unless that resend succeeds.
        /// </summary>
        public void TryToSendCommand(string response, params byte[] command)
        {
            byte[] commandPacket = CreateCommandPacket(command);
            m_lastCommandSent = new byte[commandPacket.Length];
            Array.Copy(commandPacket, m_lastCommandSent, commandPacket.Length);

            Exception exception = null;
            try
            {
                // Stale input is discarded first, so the later ReadTo for the ACK sees only the
                // reply to this packet.
                m_com.DiscardInBuffer();

                m_com.Write(commandPacket, 0, commandPacket.Length);
            }
            catch (Exception ex)
            {
                exception = ex;
                if (m_log != null)
                    m_log.Log(Logger.Severity.Error, string.Format("exception on TryToSendCommand (port {0}) {1}", m_portName, response));

                // A closed port is not reopened; the exception is wrapped and thrown at the end.
                if (m_com.IsOpen)
                {
                    m_com.Close();
                    // OpenSerialPort replaces m_com and probes again; if that fails, its exception
                    // leaves this method directly.
                    OpenSerialPort(m_portName, m_log);
                    Thread.Sleep(10);
                    if(response.Length<2)
                    {
                        TryToSendCommand(response + "1",command);
                        exception = null;
                    }
                }
            }

            if (exception != null)
            {
                throw new RS232CommunicationProviderException(exception);
            }

        }
        /// <summary>
        /// Builds [n, command..., checksum], where n is the command length and the checksum covers
        /// n and the command. Example: {0x10, 0x20} gives {0x02, 0x10, 0x20, 0x32}.
        /// </summary>
        private byte[] CreateCommandPacket(params byte[] command)
        {
            List<byte> packetList = new List<byte>();
            AddCommandToPacket(packetList, command);
            packetList.Insert(0,(byte) packetList.Count);
            byte checksum = CheckSum(packetList.ToArray(), packetList.Count);
            packetList.Add(checksum);
            return packetList.ToArray();
        }

        private void AddCommandToPacket(List<byte> packet, byte[] command)
        {
            for (int i = 0; i < command.Length; i++)
            {
                packet.Add(command[i]);
            }
        }

        /// <summary>
        /// Sends the command unframed under the lock, as its bytes plus their checksum, then reads
        /// up to the response text after MESSAGES_TIMEOUT. The text read is discarded: success only
        /// means the terminator arrived within the read timeout. A timeout is logged and rethrown
        /// as is.
        /// </summary>
        public void SendCommand(string response, params byte[] command)
        {
            lock (m_syncObject)
            {

                // The checksum is appended, e.g. {0x01, 0x02} goes out as {0x01, 0x02, 0x03}.
                m_lastCommandSent = new byte[command.Length + 1];
                Array.Copy(command, m_lastCommandSent, command.Length);
                m_lastCommandSent[command.Length] = CheckSum(command, command.Length);

                m_com.DiscardInBuffer();

                m_com.Write(m_lastCommandSent, 0, m_lastCommandSent.Length);


                Thread.Sleep(MESSAGES_TIMEOUT);
                string responseBuffer = "";
                try
                {
                    responseBuffer = m_com.ReadTo(response);
                }
                catch (Exception)
                {
                    if (m_log != null)
                        m_log.Log(Logger.Severity.Info, string.Format("Bad or No response from the BRALANIA controller. Response should be '{0}' and not '{1}'.", response, responseBuffer));
                    throw;
                }
            }
        }

        /// <summary>
        /// Sums the first stopIndex bytes. Byte addition wraps modulo 256 in the default unchecked
        /// context, e.g. 0xF0 + 0x20 gives 0x10, and stopIndex 0 gives 0.
        /// </summary>
        protected static byte CheckSum(byte[] command, int stopIndex)
        {
            byte sum = 0;
            for (int i = 0; i < stopIndex; i++)
            {
                sum += command[i];
            }
            return sum;
        }

        /// <summary>
        /// Works like SendCommandAndTakeData but returns the realDataLength bytes that end just
        /// before index L: with L = 6 and realDataLength = 2 it returns responseData[4] and [5]. On
        /// any failure, three bad checksums included, an open port is reopened and the call
        /// recurses while response has fewer than five characters, e.g. four resends after a
        /// one-character start.
        /// </summary>
        public byte[] SendCommandAndTakeDataNoBug(string response, int realDataLength, params byte[] command)
        {
            lock (m_syncObject)
            {
                // A single Read takes whatever has arrived, at most 20 bytes.
                byte[] responseBuffer = new byte[20];
                Exception exception;
                try
                {
                    int tryIndex;
                    int actualDataBufferLength = 0;
                    byte[] responseData = null;
                    for (tryIndex = 0; tryIndex < RESEND_ATTEMPTS; tryIndex++)
                    {
                        // Waits for the ACK first, resending the framed command up to
                        // RESEND_ATTEMPTS times.
                        TryToSendCommandAndSync(command);

                        Thread.Sleep(MESSAGES_TIMEOUT);

                        m_com.Read(responseBuffer, 0, responseBuffer.Length);
                        // Byte 1 is taken as the reply length L, and the sum of bytes 0..L-1 is
                        // compared with byte L. A length above 19 makes the copy throw, which the
                        // catch handles as a failure.
                        actualDataBufferLength = responseBuffer[1];
                        responseData = new byte[actualDataBufferLength + 1];
                        Array.Copy(responseBuffer, 0, responseData, 0, actualDataBufferLength + 1);

                        byte actualChecksum = CheckSum(responseData, actualDataBufferLength);

                        if (actualChecksum == responseBuffer[actualDataBufferLength])
                        {
                            break;
                        }

                        // The third mismatch throws inside the try, so it also reaches the
                        // reconnect path in the catch.
                        if (tryIndex >= RESEND_ATTEMPTS - 1)
                        {
                            throw new RS232CommunicationProviderException(string.Format("Bad check sum from the IBL2403 controller. Response should be '{0}' and not '{1}'.", actualChecksum, responseBuffer[actualDataBufferLength + 1]));
                        }
                    }

                    byte[] retData = new byte[realDataLength];
                    Array.Copy(responseData, actualDataBufferLength - realDataLength, retData, 0, realDataLength);
                    return retData;
                }
                catch(Exception ex)
                {
                    exception = ex;
                    if (m_log != null)
                        m_log.Log(Logger.Severity.Error, string.Format("exception on SendCommandAndTakeDataNoBug (port {0}) {1}", m_portName,response));
                    // A closed port is not reopened, and the failure is thrown at once.
                    if (m_com.IsOpen)
                    {
                        m_com.Close();
                        OpenSerialPort(m_portName, m_log);
                        Thread.Sleep(10);

                        if(response.Length<5)
                            return SendCommandAndTakeDataNoBug(response+"1", realDataLength, command);
                    }
                }

                throw new RS232CommunicationProviderException(exception);
            }
        }

        /// <summary>
        /// Sends the command framed and waits for its ACK, then reads the reply and checks its
        /// checksum, resending up to RESEND_ATTEMPTS times. It returns indices realDataLength + 1
        /// through L: with L = 6 and realDataLength = 2 that is responseData[3..6], four bytes,
        /// index 6 being the byte the checksum was compared with.
        /// </summary>
        public byte[] SendCommandAndTakeData(string response, int realDataLength, params byte[] command)
        {
            lock (m_syncObject)
            {
                byte[] responseBuffer = new byte[20];
                Exception exception;
                try
                {
                    int tryIndex;
                    int actualDataBufferLength = 0;
                    byte[] responseData = null;
                    for (tryIndex = 0; tryIndex < RESEND_ATTEMPTS; tryIndex++)
                    {
                        TryToSendCommandAndSync(command);

                        Thread.Sleep(MESSAGES_TIMEOUT);

                        m_com.Read(responseBuffer, 0, responseBuffer.Length);
                        actualDataBufferLength = responseBuffer[1];
                        responseData = new byte[actualDataBufferLength + 1];
                        Array.Copy(responseBuffer, 0, responseData, 0, actualDataBufferLength + 1);

                        byte actualChecksum = CheckSum(responseData, actualDataBufferLength);

                        if (actualChecksum == responseBuffer[actualDataBufferLength])
                        {
                            break;
                        }

                        if (tryIndex >= RESEND_ATTEMPTS - 1)
                        {
                            throw new RS232CommunicationProviderException(string.Format("Bad check sum from the IBL2403 controller. Response should be '{0}' and not '{1}'.", actualChecksum, responseBuffer[actualDataBufferLength + 1]));
                        }
                    }

                    // A realDataLength above L gives a negative size here, which throws into the
                    // catch.
                    byte[] retData = new byte[actualDataBufferLength - realDataLength];
                    Array.Copy(responseData, realDataLength + 1, retData, 0, actualDataBufferLength - realDataLength);
                    return retData;
                }
                catch(Exception ex)
                {
                    exception = ex;
                    if (m_log != null)
                        m_log.Log(Logger.Severity.Error, string.Format("exception on SendCommandAndTakeData (port {0}) {1}", m_portName,response));
                    if (m_com.IsOpen)
                    {
                        m_com.Close();
                        OpenSerialPort(m_portName, m_log);
                        Thread.Sleep(20);

                        // Only responses shorter than two characters recurse, so a one-character
                        // start gets one resend after reconnecting.
                        if(response.Length<2)
                            return SendCommandAndTakeData(response+"1",realDataLength, command);
                    }
                }

                throw new RS232CommunicationProviderException(exception);
            }
        }

        /// <summary>
        /// Each attempt sends the framed packet, waits MESSAGES_TIMEOUT, then reads up to the ACK
        /// character. Text before the ACK is accepted unless it is exactly "?"; that "?", a read
        /// timeout or a send failure from TryToSendCommand is logged, and the next attempt follows.
        /// After RESEND_ATTEMPTS failures it throws, naming the first command byte.
        /// </summary>
        protected void TryToSendCommandAndSync(params byte[] command)
        {
            for (int attemptIndex = 0; attemptIndex < RESEND_ATTEMPTS; attemptIndex++)
            {
                // The one-character "O" caps TryToSendCommand's own reconnect retry at one.
                TryToSendCommand("O", command);
                Thread.Sleep(MESSAGES_TIMEOUT);
                try
                {
                    var ack = (char)ACK;
                    string resp = m_com.ReadTo(ack.ToString());

                    if (resp == "?")
                        throw new RS232CommunicationProviderException("read ?");
                }
                catch (Exception ex)
                {
                    if (m_log != null)
                        m_log.Log(Logger.Severity.Error, string.Format("exception: {0}", ex.ToString()));
                    continue;
                }
                return;
            }
            throw new RS232CommunicationProviderException(string.Format("Failed to Send {0} message to  controller", command[0]));
        }

        /// <summary>
        /// Writes the framed command until the controller answers with a bare ACK. When
        /// realDataLength &gt; 0 it then reads and checksum-checks the reply and returns the bytes
        /// past index realDataLength, as SendCommandAndTakeData does; otherwise it returns null
        /// after the ACK. The flags record how far the exchange got and pick the exception text at
        /// the end.
        /// </summary>
        public byte[] SendRecieve(string response, int realDataLength, params byte[] command)
        {
            lock (m_syncObject)
            {
                byte[] responseBuffer = new byte[20];
                Exception exception = null;
                bool isWriteOK = false;
                bool isReadOK = false;
                bool isCheckSum = false;
                bool isUnknownCommand = false;
                bool isBufferSizeErr = false;
                try
                {
                    int tryIndex;
                    int actualDataBufferLength = 0;
                    byte[] responseData = null;
                    byte[] Message = CreateCommandPacket(command);
                    m_lastCommandSent = new byte[Message.Length];
                    Array.Copy(Message, m_lastCommandSent, Message.Length);

                    // A port object that exists but is closed is reopened under its last name
                    // before writing.
                    if (!m_com.IsOpen)
                    {
                        OpenSerialPort(m_portName, m_log);
                        Thread.Sleep(20);
                        if (m_log != null)
                            m_log.Log(Logger.Severity.Info, string.Format("SendRecieve, reopen port:{0}", m_portName));
                    }
                    
                    // Each try clears both buffers, writes and reads up to the ACK. Empty text
                    // before the ACK means success; "?" sets isBufferSizeErr, and any other text
                    // leaves it as it was and retries. A ReadTo timeout leaves the loop through
                    // the catch.
                    for (tryIndex = 0; tryIndex < RESEND_ATTEMPTS; tryIndex++)
                    {
                        m_com.DiscardOutBuffer();
                        m_com.DiscardInBuffer();
                        m_com.Write(Message, 0, Message.Length);
                        
                        char ack = (char)ACK;

                        string respBuffer = m_com.ReadTo(ack.ToString());

                        if (respBuffer == "?")
                        {
                            isBufferSizeErr = true;
                            if (m_log != null)
                                m_log.Log(Logger.Severity.Error, "read ???");
                        }
                        else if (respBuffer == "")
                        {
                            isBufferSizeErr = false;
                            isWriteOK = true;
                            break;
                        }
                    }
                    if (isWriteOK)
                    {
                        // Each read try waits MESSAGES_TIMEOUT. A Read that returns data sets
                        // isReadOK even when its checksum does not fit, and reading goes on until
                        // a checksum fits or RESEND_ATTEMPTS tries have passed.
                        if (realDataLength > 0)
                        {
                            for (tryIndex = 0; tryIndex < RESEND_ATTEMPTS; tryIndex++)
                            {


                                Thread.Sleep(MESSAGES_TIMEOUT);
                                if (m_com.Read(responseBuffer, 0, responseBuffer.Length) > 0)
                                {
                                    isReadOK = true;
                                    actualDataBufferLength = responseBuffer[1];
                                    responseData = new byte[actualDataBufferLength + 1];
                                    Array.Copy(responseBuffer, 0, responseData, 0, actualDataBufferLength + 1);
                                    if (CheckSum(responseData, actualDataBufferLength) == responseBuffer[actualDataBufferLength])
                                    {
                                        isCheckSum = true;
                                        break;
                                    }
                                }
                            }
                            // Extraction runs even when no checksum fitted, taking indices
                            // realDataLength + 1 through L of the last reply.
                            byte[] retData = new byte[actualDataBufferLength - realDataLength];
                            Array.Copy(responseData, realDataLength + 1, retData, 0, actualDataBufferLength - realDataLength);
                            // A payload shorter than four bytes is no unknown-command reply. A
                            // reply whose checksum never fitted is not returned.
                            if (retData.Length >= 4 && retData[0] == 0 && retData[1] == '?' && retData[2] == 'U' && retData[3] == 'C')
                            {
                                isUnknownCommand = true;
                            }
                            else if (isCheckSum)
                            {
                                return retData;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The reconnect depends on the exception's HResult: one value reopens the port
                    // without closing it, two others leave the port as it is, and any other closes
                    // and reopens an open port. Each case then pauses 20 ms and recurses while
                    // response has fewer than two characters.
                    exception = ex;
                    if (m_log != null)
                        m_log.Log(Logger.Severity.Error, string.Format("exception on SendRecieve:[{2}]  (port {0}) {1}", m_portName, response,ex.ToString()));

                    if (ex.HResult == unchecked((int)0x80131500))
                    {
                        OpenSerialPort(m_portName, m_log);
                    }
                    else
                        if (m_com.IsOpen)
                        {
                            if (ex.HResult != unchecked((int)0x80131505) && (ex.HResult != unchecked((int)0x80070079)))
                            {
                                m_com.Close();
                                OpenSerialPort(m_portName, m_log);
                            }
                        }

                    Thread.Sleep(20);

                    if (response.Length < 2)
                        return SendRecieve(response + "1", realDataLength, command);
                }

                // The message names the first failed stage in this order. For example, a "?" on
                // any write try with no later bare ACK gives "bad sync". After an exception that
                // is not retried, the flags as they stood at the throw decide the text.
                string strException = "";
                if (isBufferSizeErr)
                    strException = "bad sync";
                else if (!isWriteOK)
                    strException = "write failed";
                else if (!isReadOK)
                    strException = "read failed";
                else if (!isCheckSum)
                    strException = "checksum unfit";
                else if (isUnknownCommand)
                    strException = "unknown command";

                throw new RS232CommunicationProviderException(strException);
            }
        }


    }

   
}
