namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a tools handler event handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    public delegate void ToolsHandlerEventHandler<T>(Object sender, T args) where T : EventArgs;
}
