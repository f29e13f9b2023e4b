namespace Talvovik.Common.Utils
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an system component which  run at a SWOIK start locally.
    /// </summary>
    public interface ISystemComponent : IErrorable
    {
        #region Methods

        /// <summary>
        /// Gets the initialization objects list.
        /// </summary>
        /// <returns></returns>
        List<IInitializationObject> GetInitializationObjectsList();

        /// <summary>
        /// Gets the initializations lbjects list by key.
        /// </summary>
        /// <param name="initializationObjectsListKey">The initialization object list key.</param>
        /// <returns></returns>
        List<IInitializationObject> GetInitializationObjectsListByKey(String initializationObjectsListKey);
        #endregion
    }
}
