/*
 * Copies a directory tree by running the xcopy command without a window, waiting for it to finish
 * and throwing when it exits with a non-zero code.
 */
using System;
using System.Diagnostics;

namespace Talvovik.Common.Utils
{
    public class XCopy
    {
        public static void Copy(string source, string dest)
        {
            // The switches copy subdirectories including empty ones (/e, /s), treat the
            // destination as a directory (/i) and overwrite without prompting (/y); a null path
            // becomes an empty quoted argument.
            ProcessStartInfo processInfo = new ProcessStartInfo("xcopy");
            // Quotes are not valid in paths; removing them keeps each path a single argument
            processInfo.Arguments = String.Format("\"{0}\" \"{1}\" /e /s /i /y", source == null ? null : source.Replace("\"", String.Empty), dest == null ? null : dest.Replace("\"", String.Empty));
            // CreateNoWindow only takes effect together with UseShellExecute set to false.
            processInfo.CreateNoWindow = true;
            processInfo.UseShellExecute = false;

            using (Process process = Process.Start(processInfo))
            {
                // Blocks the caller until xcopy exits, with no timeout.
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("Copy failed with error code " + process.ExitCode);
            }
        }
    }
}
