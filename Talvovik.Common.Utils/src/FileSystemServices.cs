using System;
using System.IO;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// The file system services over System.IO.
    /// </summary>
    public class FileSystemServices : IFileSystemServices
    {
        public DirectoryInfo GetApplicationStartingDirectory()
        {
            return new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        }

        public DirectoryInfo GetCurrentDirectory()
        {
            return new DirectoryInfo(Directory.GetCurrentDirectory());
        }

        public bool Exists(DirectoryInfo directory)
        {
            directory.Refresh();
            return directory.Exists;
        }

        /// <summary>
        /// Appends _1, _2, ... to the name until no file or directory in the parent has it.
        /// </summary>
        public string UniqueName(DirectoryInfo parent, string name)
        {
            string candidate = name;
            for (int i = 1; Directory.Exists(Path.Combine(parent.FullName, candidate)) || File.Exists(Path.Combine(parent.FullName, candidate)); i++)
            {
                candidate = name + "_" + i;
            }
            return candidate;
        }

        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }
    }
}
