/*
 * Base for controllers built on the binary provider. Every IRS232BasedController member forwards
 * to one RS232CommunicationProvider, while subclasses supply the data handler, the version query
 * and command preparation.
 */
using Talvovik.Common.Utils;
using System.IO.Ports;

namespace RS232CommuicationProviders
{
    public abstract class RS232ControllerBase : IRS232BasedController
    {

        protected RS232CommunicationProvider m_rs232CommunicationProvider;
        protected Logger m_log;
        protected SerialDataReceivedEventHandler m_serialDataReceivedEventHandler;

        protected abstract void SetDataReceivedHandler();


        public abstract string GetControllerVersion();
        protected abstract void PrepareAndSendCommand(string response, params byte[] command);

        /// <summary>
        /// SetDataReceivedHandler is a virtual call made before the provider exists and before the
        /// subclass constructor body runs, so it must set m_serialDataReceivedEventHandler without
        /// relying on either. The handler is fixed once it is passed to the provider.
        /// </summary>
        protected RS232ControllerBase(string initCommResponse,  Logger log)
        {
            m_log = log;
            SetDataReceivedHandler();
            m_rs232CommunicationProvider = new RS232CommunicationProvider(m_serialDataReceivedEventHandler, initCommResponse, m_log);
               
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
        /// Passing "Auto" scans all ports; any other name is tried alone.
        /// </summary>
        public void OpenSerialPort(string portName)
        {
            m_rs232CommunicationProvider.OpenSerialPortOrAuto(portName);
        }

    }
}
