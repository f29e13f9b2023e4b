namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a region writer object.
    /// </summary>
    public interface IRegionWriter<T> :IDisposable
    {
        /// <summary>
        /// Writes a point.
        /// </summary>
        /// <param name="point">The point.</param>
        void PointWrite(T point);
    }
}
