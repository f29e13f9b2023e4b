namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a system watcher event handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    public delegate void SystemWatcherEventHandler<T>(Object sender, T args) where T : EventArgs;
}
