namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Describes a type of tool state.
    /// </summary>
    public enum ToolState
    {
        /// <summary>
        /// Stage after Opening then it is init
        /// </summary>
        Init = 0,
        /// <summary>
        /// If Init stage ended as success then success
        /// </summary>
        Success = 1,
        /// <summary>
        /// If Init stage ended as fail then fail
        /// </summary>
        Failure = 2
    }
}
