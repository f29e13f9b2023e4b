namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents the windows OS types description.
    /// </summary>
    public enum OS_TYPE
    {
        /// <summary>
        /// Order follows Windows release history; the implicit values shift if a member is
        /// inserted.
        /// </summary>
        WIN95,
        WIN98SE,
        WIN98,
        WIN_ME,
        WIN_NT_3_51,
        WIN_NT_4_0,
        WIN_2000,
        WIN_XP,
        WIN_VISTA,
        WIN_7
    }
}
