/*
 * Talks to a device over a plain-text serial protocol: each command goes out as "$" + text + "\r",
 * and the reply is read up to the next "\r". Port handling matches RS232CommunicationProvider:
 * 115200 baud, 8 data bits, no parity, two stop bits, a 50 ms probe timeout raised to 4 s after
 * success, and an "Auto" scan over ComPortUtils names. A port is accepted when the probe command
 * "HP" gets a reply starting with "*". SendCommand serializes exchanges on m_syncObject, and data
 * outside them goes to the constructor's handler, attached after the probe.
 */
using Talvovik.Common.EnumSerialPorts;
using Talvovik.Common.ManagementUtils;
using Talvovik.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace RS232CommuicationProviders
{
    public class RS232OphirCommunicationProvider
    {
        protected const int BAUD_RATE = 115200;

        /// <summary>
        /// Milliseconds. The short probe timeout lets an auto scan pass silent ports quickly.
        /// </summary>
        protected const int OPEN_PORT_READ_TIMEOUT = 50;
        protected const int READ_TIMEOUT = 4000;
        protected const int WRITE_TIMEOUT = 1000;
       
        private SerialPort m_com;
        private bool m_connected;
        private object m_syncObject;
        private string m_portName;
        private Logger m_log;
       
        private readonly SerialDataReceivedEventHandler m_serialDataReceivedEventHandler;
        /// <summary>
        /// Names from the last PopulatePorts call, tried in order by the scan.
        /// </summary>
        IEnumerable<string> m_portNames;
        string m_origPortName = "Auto";

        /// <summary>
        /// No init terminator is taken here because the probe in CheckResponse is fixed.
        /// </summary>
        public RS232OphirCommunicationProvider(SerialDataReceivedEventHandler serialDataReceivedEventHandler, Logger log = null)
        {
            this.m_serialDataReceivedEventHandler = serialDataReceivedEventHandler;
            this.m_log = log;
            this.m_syncObject = new object();
            this.m_connected = false;
        }

        public string PortName { get { return m_portName; } }
        /// <summary>
        /// This reflects whether a port object exists, not m_connected. CloseSerialPort drops it.
        /// </summary>
        public bool Connected { get { return m_com != null; } }
        public SerialPort ComPort { get { return m_com; } }

        

        /// <summary>
        /// Always scans from "Auto" and returns true or throws; only OpenSerialPortOrAuto sets
        /// m_connected.
        /// </summary>
        public bool InitRs232Provider()
        {
            OpenSerialPortOrAuto(m_origPortName);
            return m_connected;
        }

        /// <summary>
        /// Handlers are detached and the port closed only when it is open. The object is dropped
        /// either way, and the name returns to "Auto".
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

        void m_errorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e)
        {
            if (m_log != null)
                m_log.Log(Logger.Severity.Error, e.EventType.ToString());
        }

        /// <summary>
        /// Assigns m_com before opening, so a failed attempt leaves it set until CloseSerialPort.
        /// Every failure, a rejected probe included, is wrapped in
        /// RS232CommunicationProviderException. No polling thread is started here, so the handler
        /// depends on the DataReceived event.
        /// </summary>
        public void OpenSerialPort(string portName, ILog log)
        {
            try
            {
                m_com = new SerialPort(portName, BAUD_RATE, Parity.None, 8, StopBits.Two);
                m_com.ReadTimeout = OPEN_PORT_READ_TIMEOUT;
                m_com.WriteTimeout = WRITE_TIMEOUT;
                m_com.ErrorReceived += m_errorReceivedEventHandler;


                m_com.Handshake = Handshake.None;
                m_com.Encoding = Encoding.ASCII;


                // Mono does not implement the threshold (its accessors throw); 1 is its default anyway.
                if (Type.GetType("Mono.Runtime") == null)
                    m_com.ReceivedBytesThreshold = 1;

                m_com.Open();
                m_portName = portName;
                if (log != null)
                    log.Log(Logger.Severity.Info, string.Format("*******  Before Check Response of Port: {0}", portName));
                // A reply that does not start with "*" is not this device: the port is refused.
                if (!CheckResponse())
                {
                    if (log != null)
                        log.Log(Logger.Severity.Info, string.Format("*******  After Check Response of Port: {0}", portName));
                    throw new RS232CommunicationProviderException(string.Format("No Ophir Device answered on port {0}", portName));
                }
                m_com.DataReceived += m_serialDataReceivedEventHandler;
                if (log != null)
                    log.Log(Logger.Severity.Info, string.Format("*******  After Check Response of Port: {0}", portName));
            }
            catch (Exception ex)
            {
                if (log != null)
                    log.Log(ex);

                throw new RS232CommunicationProviderException(ex);
            }

            // Reached only on success: later replies may take up to READ_TIMEOUT.
            m_com.ReadTimeout = READ_TIMEOUT;

        }
        /// <summary>
        /// The first port that opens and answers the probe is kept.
        /// </summary>
        public void OpenSerialPortOrAuto(string portName)
        {
            if (portName == "Auto")
            {
                PopulatePorts();

                bool foundController = false;

                var sb = new StringBuilder();
                foreach (var portname in m_portNames)
                {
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
                    throw new RS232CommunicationProviderException(string.Format("Can't find automatically Ophir Device in any of the following COM ports: {0}", sb.ToString()));
                }
            }
            else
            {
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
        /// Refreshes the scan list. The cast holds because PopulateComPorts returns a
        /// List&lt;string&gt;.
        /// </summary>
        public List<string> PopulatePorts()
        {

            m_portNames = ComPortUtils.PopulateComPorts();

            return (List<string>)m_portNames;
        }

        /// <summary>
        /// A silent port throws a ReadTo timeout rather than returning false; an empty reply
        /// returns false.
        /// </summary>
        protected virtual bool CheckResponse()
        {
            string response = SendCommand("HP");
            if (response.StartsWith("*"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: "HP" goes out as "$HP\r" in ASCII, and the reply comes back without its "\r".
        /// Earlier input is discarded first so the read sees only this reply. A timeout is logged
        /// and rethrown as is.
        /// </summary>
        public string SendCommand(string command)
        {
            lock (m_syncObject)
            {
                command = "$" + command + "\r";

                m_com.DiscardInBuffer();

                m_com.Write(command.ToCharArray(), 0, command.Length);


                try
                {
                    return m_com.ReadTo("\r");
                }
                catch (Exception)
                {
                    if (m_log != null)
                        m_log.Log(Logger.Severity.Info, "Bad or No response from the Ophir Device. ");
                    throw;
                }
            }
        }
    }

}
