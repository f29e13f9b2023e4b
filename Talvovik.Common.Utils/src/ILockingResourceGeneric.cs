namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Describes a locking resource which may be locked and released by certain object of the type.
    /// </summary>
    /// <typeparam name="T">Describes a type which enables to lock or realease a reousrce</typeparam>
    public interface ILockingResourceGeneric<T>
    {
        /// <summary>
        /// Tries to lock.
        /// </summary>
        /// <param name="caller">The object requested resource locking.</param>
        /// <returns><b>True</b> if resource has been locked; <b>false</b> otherwise.</returns>
        bool TryLock(T caller);

        /// <summary>
        /// Releases the specified caller.
        /// </summary>
        /// <param name="caller">The caller.</param>
        void Release(T caller);
    }
}
