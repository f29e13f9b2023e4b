namespace Talvovik.Common.Utils
{
    /// <summary>
    /// The state in which an error occurred.
    /// </summary>
    public enum ErrorState
    {
        Initialization
    }
}
