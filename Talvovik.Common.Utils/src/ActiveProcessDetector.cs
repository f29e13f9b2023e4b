/*
 * Finds the process that owns the foreground window through two user32 calls and compares it with
 * the process owning a given window handle. GetActiveProcess and AmIInActiveProcess both go
 * through GetProcessByHandle, which turns any failure into null.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Talvovik.Common.Utils
{
    public class ActiveProcessDetector
    {
        [DllImport("user32")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out UInt32 lpdwProcessId);

        public static Process GetActiveProcess()
        {
            return (GetProcessByHandle(GetForegroundWindow()));
        }

        private static Process GetProcessByHandle(IntPtr hwnd)
        {
            Process process = null;
            try
            {
                uint procid;
                GetWindowThreadProcessId(hwnd, out procid);
                // GetProcessById throws when no process has that id; the catch turns that into a
                // null result.
                process = Process.GetProcessById((int)procid);
            }
            catch
            {
                return null;
            }
            return process;
        }

		public static bool AmIForegroundWindow(IntPtr myHwnd)
 		{
			IntPtr foregroundWindows = GetForegroundWindow();

			// Compares window handles, not processes, so another window of the same process counts
			// as not foreground.
			return myHwnd == foregroundWindows;

		 }

        public static bool AmIInActiveProcess(IntPtr myHwnd, out bool criticalCrash)
        {
            Process activeProcess = GetActiveProcess();
            Process myProcess = GetProcessByHandle(myHwnd);

            // True only when both lookups failed; if just one is null this stays false and the
            // method still returns false.
            criticalCrash = activeProcess == null && myProcess == null;

            return activeProcess != null && myProcess != null && 
                   activeProcess.Id == myProcess.Id;
        }
        
    }
}
