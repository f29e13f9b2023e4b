/*
 * Reports a volume's total free bytes through the ANSI GetDiskFreeSpaceExA call; the path may name
 * any directory on that volume.
 */
using System.Runtime.InteropServices;

namespace Talvovik.Common.Utils
{
    public class DiskFreeSpace
    {
        [DllImport("kernel32", EntryPoint = "GetDiskFreeSpaceExA")]
        private static extern int GetDiskFreeSpaceEx(string lpRootPathName,out long lpFreeBytesAvailableToCaller, out long lpTotalNumberOfBytes,out long lpTotalNumberOfFreeBytes);

        public static long GetDiskFreeSpace(string directoryName)
        {
            long freeBytesAvailableToCaller, totalNumberOfBytes, totalNumberOfFreeBytes;
            // A nonzero return means success. The total free count is returned, and it can exceed
            // what quotas let the caller use.
            if (GetDiskFreeSpaceEx(directoryName, out freeBytesAvailableToCaller, out totalNumberOfBytes,
                                   out totalNumberOfFreeBytes) != 0) return totalNumberOfFreeBytes;
            
            // A failed call also yields 0, so a zero result cannot tell a full disk from a
            // failure.
            return 0;
        }
    }
}
