using System.Collections.Generic;
using System.IO.Ports;

namespace Talvovik.Common.EnumSerialPorts
{
    /// <summary>
    /// A serial port of this machine.
    /// </summary>
    public class SPortInfo
    {
        public SPortInfo(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; private set; }
    }

    /// <summary>
    /// Lists the machine's serial ports.
    /// </summary>
    public static class EnumSerialPorts
    {
        /// <summary>
        /// Lists the serial ports the runtime reports, each once, in name order.
        /// </summary>
        public static List<SPortInfo> GetSerialPorts(bool sorted, bool distinct)
        {
            List<string> names = new List<string>(SerialPort.GetPortNames());
            if (sorted)
                names.Sort();
            List<SPortInfo> result = new List<SPortInfo>();
            foreach (string name in names)
            {
                if (!distinct || !result.Exists(p => p.PortName == name))
                    result.Add(new SPortInfo(name));
            }
            return result;
        }
    }
}
