namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents the base interface for an initializable object   
    /// <seealso cref="IInitializableObject" />
    /// </summary>
    public interface IInitializationObject : IInitializableObject, IDisposable, IProgressibleTask
    {
        #region Props

        /// <summary>
        /// Gets the parent system component.
        /// </summary>
        /// <value>
        /// The parent system component.
        /// </value>
        ISystemComponent Parent { get; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        /// <seealso cref="IInitializableObject" />
        string Description { get; set; }

        /// <summary>
        /// Gets the dependent list of an init objects.
        /// </summary>
        /// <seealso cref="IInitializableObject" />
        string[] DependsOn { get; }

        /// <summary>
        /// Gets the identity object which describes an init object.
        /// </summary>
        IInitializationIdentityObject IdentityObject { get; }

        /// <summary>
        /// Gets a value indicating whether initialization object has started.
        /// </summary>
        /// <value>
        /// <c>true</c> if it is initialization has started; otherwise, <c>false</c>.
        /// </value>
        bool InitializationStarted { get; }

        /// <summary>
        /// Gets the group ID.
        /// </summary>
        /// <value>
        /// The group ID.
        /// </value>
        string GroupID { get; }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        string ID { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Accepts this instance.
        /// </summary>
        bool Accept();

        #endregion
    }
}
