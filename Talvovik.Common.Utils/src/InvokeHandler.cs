namespace Talvovik.Common.Utils
{
    using System.Threading;

    /// <summary>
    /// Representing an invoke delegate in  a new thread.
    /// </summary>
    public delegate void InvokeHandler(ThreadStart startFunc);
}
