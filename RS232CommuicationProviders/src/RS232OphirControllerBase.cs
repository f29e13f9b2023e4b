/*
 * Base for controllers built on the text-protocol provider. The IRS232BasedController members
 * forward to one RS232OphirCommunicationProvider, while subclasses supply the handler, the version
 * query and command preparation.
 */
using Talvovik.Common.Utils;
using System.IO.Ports;

namespace RS232CommuicationProviders
{
    public abstract class RS232OphirControllerBase : IRS232BasedController
    {

        protected RS232OphirCommunicationProvider m_rs232CommunicationProvider;
        protected Logger m_log;
        protected SerialDataReceivedEventHandler m_serialDataReceivedEventHandler;

        protected abstract void SetDataReceivedHandler();


        public abstract string GetControllerVersion();
        protected abstract void PrepareAndSendCommand(string response, params byte[] command);

        /// <summary>
        /// SetDataReceivedHandler runs before the provider exists and before the subclass
        /// constructor body, so it must set m_serialDataReceivedEventHandler without relying on
        /// either.
        /// </summary>
        protected RS232OphirControllerBase(Logger log)
        {
            m_log = log;
            SetDataReceivedHandler();
            m_rs232CommunicationProvider = new RS232OphirCommunicationProvider(m_serialDataReceivedEventHandler, m_log);

        }

        public string PortName { get { return m_rs232CommunicationProvider.PortName; } }

        public bool Connected { get { return m_rs232CommunicationProvider.Connected; } }

        public bool InitController()
        {
            return m_rs232CommunicationProvider.InitRs232Provider();
        }

        public void CloseSerialPort()
        {
            m_rs232CommunicationProvider.CloseSerialPort();
        }

        /// <summary>
        /// "Auto" scans all ports; any other name is tried alone.
        /// </summary>
        public void OpenSerialPort(string portName)
        {
            m_rs232CommunicationProvider.OpenSerialPortOrAuto(portName);
        }

    }
}
