namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents an init. objects group.
    /// </summary>
    public enum SystemInitObjectType
    {
        /// <summary>
        /// The system parameters
        /// </summary>
        EEPROMParameters = 0
    }
}
