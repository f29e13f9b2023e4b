namespace Talvovik.Common.Utils
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Describes a tray options.
    /// </summary>
    public interface ISystemTrayOptions : IDisposable
    {
        /// <summary>
        /// Gets the notify icon.
        /// </summary>
        /// <value>
        /// The notify icon.
        /// </value>
        NotifyIcon NotifyIcon { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [supress open parent].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [supress open parent]; otherwise, <c>false</c>.
        /// </value>
        bool SupressOpenParent { get; set; }
    }
}
