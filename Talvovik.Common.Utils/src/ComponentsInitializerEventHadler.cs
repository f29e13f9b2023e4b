namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a components initializer event handler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    public delegate void ComponentsInitializerEventHadler<T>(object sender, T args) where T : EventArgs;
}
