namespace Talvovik.Common.Utils
{
    /// <summary>
    /// A locking resource which any object may lock and release.
    /// </summary>
    public interface ILockingResource : ILockingResourceGeneric<object>
    {
    }
}
