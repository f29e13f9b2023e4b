namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a handler of a file created by a process.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="filename">The name of the created file.</param>
    public delegate void FileCreatedEventHandler<T>(object sender, string filename);
}
