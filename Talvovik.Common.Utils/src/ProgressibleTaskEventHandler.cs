namespace Talvovik.Common.Utils
{
    using System;
    
    /// <summary>
    /// Represents an event handler delegate.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    public delegate void ProgressibleTaskEventHandler<T>(object sender, T args) where T :EventArgs;
}
