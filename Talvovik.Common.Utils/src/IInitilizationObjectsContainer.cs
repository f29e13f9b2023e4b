namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    ///  A container representation manages an init objects
    /// </summary>
    public interface IInitilizationObjectsContainer : IProgressibleTask
    {
        /// <summary>
        /// Occured when Init Object is added.
        /// </summary>
        event ComponentsInitializerEventHadler<ComponentsInitializerEventArgs> InitializationObjectAdded;

        /// <summary>
        /// Occured when Init Object is removed.
        /// </summary>
        event ComponentsInitializerEventHadler<ComponentsInitializerEventArgs> InitializationObjectRemoved;

        /// <summary>
        /// Occured when Init Object is finished.
        /// </summary>
        event ComponentsInitializerEventHadler<ComponentsInitializerEventArgs> InitializationObjectFinished;

        /// <summary>
        /// Occured when Init Object is failed.
        /// </summary>
        event ComponentsInitializerEventHadler<ComponentsInitializerEventArgs> InitializationObjectFailed;

        /// <summary>
        /// Occured when Init Object is started.
        /// </summary>
        event ComponentsInitializerEventHadler<ComponentsInitializerEventArgs> InitializationObjectStarted;
    }
}
