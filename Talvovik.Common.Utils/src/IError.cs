using System;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// An error that occurred in a component.
    /// </summary>
    public interface IError
    {
        /// <summary>
        /// Gets the exception behind the error; may be null.
        /// </summary>
        Exception ErrorException { get; }
    }
}
