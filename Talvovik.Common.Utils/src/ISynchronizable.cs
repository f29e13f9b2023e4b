namespace Talvovik.Common.Utils
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Marks class as synchronizable.
    /// </summary>
    public interface ISynchronizable
    {
        /// <summary>
        /// Gets the synchronization object.
        /// </summary>
        /// <value>
        /// The synchronization object.
        /// </value>
        object SyncObject { get; }
    }
}
