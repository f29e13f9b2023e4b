namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents an error event handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    public delegate void ErrorEventHandler<T>(object sender, T args) where T : EventArgs;
}
