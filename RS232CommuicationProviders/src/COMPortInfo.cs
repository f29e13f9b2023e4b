using System.Collections.Generic;
using Microsoft.Win32;

namespace Talvovik.Common.ManagementUtils
{
    /// <summary>
    /// A COM port the system's device map names.
    /// </summary>
    public class COMPortInfo
    {
        public COMPortInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Reads the COM ports from the registry's serial device map; an empty list where there is none.
        /// </summary>
        public static List<COMPortInfo> GetCOMPortsInfo()
        {
            List<COMPortInfo> result = new List<COMPortInfo>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
            {
                if (key == null)
                    return result;
                foreach (string valueName in key.GetValueNames())
                {
                    string name = key.GetValue(valueName) as string;
                    if (name != null)
                        result.Add(new COMPortInfo(name));
                }
            }
            return result;
        }
    }
}
