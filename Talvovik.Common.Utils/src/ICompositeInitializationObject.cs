namespace Talvovik.Common.Utils
{
    /// <summary>
    /// An initialization object made of other initialization objects.
    /// </summary>
    public interface ICompositeInitializationObject : IInitializationObject
    {
        /// <summary>
        /// Registers the given initialization objects as children.
        /// </summary>
        void RegisterInitializationObjects(params IInitializationObject[] initializationObjects);

        /// <summary>
        /// Unregisters the given initialization objects.
        /// </summary>
        void UnregisterInitializationObjects(params IInitializationObject[] initializationObjects);
    }
}
