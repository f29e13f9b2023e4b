namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Motion task groups.
    /// </summary>
    public static class ProbeStressTaskGroups
    {
        /// <summary>
        /// Used as a group key string, so the text must stay identical.
        /// </summary>
        public const string ProbeConnectivity = "Sensor Connectivity";
    }
}
