namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    public enum VideoInitObjectType
    {
        /// <summary>
        /// Single member; its value is fixed at zero.
        /// </summary>
        Video = 0
    }
}
