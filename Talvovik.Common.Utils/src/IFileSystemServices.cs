using System.IO;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// The file system as FileUtils sees it.
    /// </summary>
    public interface IFileSystemServices
    {
        /// <summary>
        /// Gets the directory the application started in; may be null.
        /// </summary>
        DirectoryInfo GetApplicationStartingDirectory();

        DirectoryInfo GetCurrentDirectory();

        bool Exists(DirectoryInfo directory);

        /// <summary>
        /// Returns a name, not a path, based on the given one that is free in the parent directory.
        /// </summary>
        string UniqueName(DirectoryInfo parent, string name);

        DirectoryInfo CreateDirectory(string path);
    }
}
