/*
 * Reads Environment.OSVersion and maps the major and minor version of a Win32NT platform onto a
 * WinNTVersion value. Any other platform, and any major version outside 3 to 6, gives Unknown.
 */
using System;

namespace Talvovik.Common.Utils
{
    public class OperatingSystemUtils
    {
        public enum WinNTVersion
        {
            /// <summary>
            /// Unknown is 0, so a default-initialised value means that no known version matched;
            /// the other members take 1 to 7 in declaration order.
            /// </summary>
            Unknown = 0,
            NT351,
            NT40,
            Win2K,
            WinXP,
            Vista,
            Win7,
            Win8OrHigher
        }

        public OperatingSystemUtils()
            : base()
        {
        }

        public static OperatingSystemUtils.WinNTVersion GetWindowsVersion()
        {
            WinNTVersion ver = WinNTVersion.Unknown;
            
            OperatingSystem os = Environment.OSVersion;
            Version v = os.Version;

            // A non-NT platform skips the switch and keeps Unknown.
            if (os.Platform == PlatformID.Win32NT)
            {
                switch (v.Major)
                {
                    case 0x03:
                        ver = WinNTVersion.NT351;
                        break;

                    case 0x04:
                        ver = WinNTVersion.NT40;
                        break;

                    // With major version 5, minor 0 is Win2K and every other minor, such as 1 or
                    // 2, becomes WinXP.
                    case 0x05:
                        if (v.Minor == 0)
                        {
                            ver = WinNTVersion.Win2K;
                        }
                        else
                        {
                            ver = WinNTVersion.WinXP;
                        }
                        break;

                    // With major version 6, minor 0 is Vista, 1 is Win7, and 2 or more is
                    // Win8OrHigher, so 6.3 also gives Win8OrHigher.
                    case 0x06:
                        if (v.Minor == 0)
                        {
                            ver = WinNTVersion.Vista;
                        }
                        else if (v.Minor == 1)
                        {
                            ver = WinNTVersion.Win7;
                        }
                        else if (v.Minor >= 2)
                        {
                            ver = WinNTVersion.Win8OrHigher;
                        }

                        break;

                }
            }

            return ver;
        }
    }
}
