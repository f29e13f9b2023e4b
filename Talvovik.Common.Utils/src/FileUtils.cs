/*
 * Finds a named directory by walking up from a starting folder, builds time-stamped folder paths
 * and creates the matching directory, and creates directory symbolic links through the Windows
 * API. Existence checks, the current and starting directories and directory creation go through
 * the IFileSystemServices passed in, while names are built with Path and DateTime.Now directly.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Talvovik.Common.Utils
{
    public class FileUtils
    {
        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.I1)] // BOOLEAN, one byte
        private static extern bool CreateSymbolicLink(string lpSymlinkFileName, string lpTargetFileName, int dwFlags);

        /// <summary>
        /// The search starts from startingDir, or from the current directory when that is null.
        /// </summary>
        public static DirectoryInfo FindDirectoryUp(IFileSystemServices fileSystemServices, DirectoryInfo startingDir, string dir)
        {
            // A null startingDir falls back to the current directory.
            DirectoryInfo tmpDirInfo = GetStartingDirectory(startingDir, fileSystemServices);

            // Each step checks for dir inside the folder, then moves to its parent; for start
            // C:\a\b and dir "tools" it tries C:\a\b\tools, C:\a\tools and C:\tools, stopping at
            // the root where Parent is null or at a folder that doesn't exist.
            while (tmpDirInfo != null && fileSystemServices.Exists(tmpDirInfo))
            {
                DirectoryInfo dirToFind = new DirectoryInfo(Path.Combine(tmpDirInfo.FullName, dir));

                if (fileSystemServices.Exists(dirToFind))
                    return dirToFind;

                tmpDirInfo = tmpDirInfo.Parent;
            }

            // Fallback when no ancestor holds dir: if the last name in dir equals the current
            // directory's name, ignoring case, the current directory itself is returned.
            DirectoryInfo dirToFindInfo = new DirectoryInfo(dir);

            if (dirToFindInfo.Name.ToLower().Equals(fileSystemServices.GetCurrentDirectory().Name.ToLower()))
                return fileSystemServices.GetCurrentDirectory();                                          
            
            return null;
        }

        /// <summary>
        /// Starts from the application's starting directory instead of the current one.
        /// </summary>
        public static DirectoryInfo FindDirectoryUp(IFileSystemServices fileSystemServices, string dir)
        {
            return FindDirectoryUp(fileSystemServices, fileSystemServices.GetApplicationStartingDirectory(), dir);
        }

        private static DirectoryInfo GetStartingDirectory(DirectoryInfo appStartingDirectory, IFileSystemServices fileSystemServices)
        {
            DirectoryInfo result = null;

            if (appStartingDirectory == null)
            {
                result = fileSystemServices.GetCurrentDirectory();
            }
            else
            {
                result = appStartingDirectory;
            }

            return result;
        }

        /// <summary>
        /// For "D:\Results" and pattern "MMM_dd_HH-mm-ss" it creates "D:\Results\Nov_27_13-11-54"
        /// </summary>
        /// <param name="path"></param>
        /// <param name="timeStampPattern"></param>
        /// <returns></returns>
        public static string CreateUniqueFolderNameWithTimeStamp(string path, string timeStampPattern)
        {
            return CreateUniqueFolderNameWithTimeStamp(path, timeStampPattern, String.Empty);
        }

        /// <summary>
        /// Uses local time; with prefix "Run" and pattern "HH-mm" it gives path\Run_13-11, and with
        /// an empty prefix just path\13-11.
        /// </summary>
        public static string CreateUniqueFolderNameWithTimeStamp(string path, string timeStampPattern, string dateTimePrefix)
        {
            string timeStamp = DateTime.Now.ToString(timeStampPattern);
            return Path.Combine(path, dateTimePrefix.Equals(String.Empty)? timeStamp : dateTimePrefix + "_" + timeStamp);
        }

        public static string CombineTwoPaths(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static DirectoryInfo GetUniqueDirectoryInfoWithTimeStamp(IFileSystemServices fileSystemServices, string basePathName, string timeFormat)
        {
            return GetUniqueDirectoryInfoWithTimeStamp(fileSystemServices, basePathName, timeFormat, String.Empty);
        }

        public static DirectoryInfo GetUniqueDirectoryInfoWithTimeStamp(IFileSystemServices fileSystemServices, string basePathName, string timeFormat, string subDirectoryName)
        {
            string uniqDirName = CreateUniqueFolderNameWithTimeStamp(basePathName, timeFormat, subDirectoryName);
            DirectoryInfo preexistingDirWithUniqNameCandidate = new DirectoryInfo(uniqDirName);

            // If the time-stamped folder already exists, fileSystemServices.UniqueName supplies
            // another name in the same parent, which is then joined to the parent's full path.
            if (fileSystemServices.Exists(preexistingDirWithUniqNameCandidate))
            {
                //this could happen if execution time has beed too fast to make new timestamps
                //so that the queue output folder avoid clash with already exited one
                uniqDirName = fileSystemServices.UniqueName(preexistingDirWithUniqNameCandidate.Parent, new DirectoryInfo(uniqDirName).Name);
                uniqDirName = CombineTwoPaths(preexistingDirWithUniqNameCandidate.Parent.FullName, uniqDirName);
            }

            // The directory is created in both cases and its DirectoryInfo returned.
            return fileSystemServices.CreateDirectory(uniqDirName);
        }

        /// <summary>
        /// Flag 1 asks CreateSymbolicLink for a directory link; the link goes into destDirName
        /// under the source's last path segment, e.g. source C:\data\run1 and destination D:\links
        /// give D:\links\run1. Returns false when the call fails.
        /// </summary>
        public static bool LinkDirectory(string sourceDirName, string destDirName)
        {
            // Create a directory link.
            if (CreateSymbolicLink(Path.Combine(destDirName, Path.GetFileName(sourceDirName)), sourceDirName, 1) == false)
            {
                return false;
            }

            return true;
        } 
    }
}
