/*
 * Holds stage dimensions as 16-bit fields and declares the connection contract that both
 * controller base classes implement by forwarding to their providers.
 */
namespace RS232CommuicationProviders
{
    public struct StageFeatures
    {
        public ushort lengthMM;
        public ushort microSteps;
        public ushort fullStepsInMM;
    }

    public interface IRS232BasedController
    {
        string PortName { get; }
        bool Connected { get; }
        bool InitController();
        void CloseSerialPort();
        void OpenSerialPort(string portName);
        string GetControllerVersion();

    }
}
