/*
 * Builds the list of serial port names that an auto scan tries, by merging two enumeration
 * sources.
 */
using Talvovik.Common.EnumSerialPorts;
using Talvovik.Common.ManagementUtils;
using System.Collections.Generic;

namespace RS232CommuicationProviders
{
    public class ComPortUtils
    {

        public static List<string> PopulateComPorts()
        {
            List<SPortInfo> serialPortInfos = EnumSerialPorts.GetSerialPorts(true, true);
            List<COMPortInfo> availableComPorts = COMPortInfo.GetCOMPortsInfo();
            return GetPortNamesFromInfos(serialPortInfos, availableComPorts);
        }
        /// <summary>
        /// Names from portInfos come first, in their order and unchanged. Names from comPortInfos
        /// are added only when not already present. Example: COM3, COM4 plus COM4, COM7 gives COM3,
        /// COM4, COM7.
        /// </summary>
        public static List<string> GetPortNamesFromInfos(List<SPortInfo> portInfos, List<COMPortInfo> comPortInfos)
        {
            List<string> result = new List<string>();
            foreach (SPortInfo item in portInfos)
            {
                result.Add(item.PortName);
            }
            foreach (COMPortInfo item in comPortInfos)
            {
                if (!result.Contains(item.Name))
                {
                    result.Add(item.Name);
                }
            }
            return result;
        }
    }
}
