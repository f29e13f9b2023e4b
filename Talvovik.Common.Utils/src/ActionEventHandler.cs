namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Represents a handler of an action's events.
    /// </summary>
    /// <param name="action">The action that raised the event.</param>
    public delegate void ActionEventHandler(IAction action);
}
