namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a type of scanner init object.
    /// </summary>
    public enum ScannerInitObjectType
    {
        /// <summary>
        /// Only one scanner init object type; value fixed at zero.
        /// </summary>
        ScannerGeneral = 0
    }
}
