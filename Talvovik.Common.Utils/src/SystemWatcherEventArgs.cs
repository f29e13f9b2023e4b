using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Carries a system watcher event.
    /// </summary>
    public class SystemWatcherEventArgs : EventArgs
    {
    }
}
