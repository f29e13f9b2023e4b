using System;
using System.Collections.Generic;
using System.Linq;
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Utility class that provides a composition of errorables and an implementation of IErrorable interface.
    /// </summary>
    public class ErrorableComposite : IErrorableComposite
    {
        public event ErrorEventHandler<ErrorEventArgs> ErrorOccured;

        private readonly List<IErrorable> m_errorables = new List<IErrorable>();

        public List<IErrorable> Errorables
        {
            get { return m_errorables; }
        }

        /// <summary>
        /// Subscribes for errorable.
        /// </summary>
        /// <param name="errorable"></param>
        public void RegisterErrorable(IErrorable errorable)
        {
            // Registering the same errorable twice is ignored, so its ErrorOccured handler is
            // attached only once and each error is forwarded once.
            if (m_errorables.Contains(errorable))
                return;

            m_errorables.Add(errorable);
            errorable.ErrorOccured += ErrorableErrorOccured;
        }

        /// <summary>
        /// Unscribes for errorable.
        /// </summary>
        /// <param name="errorable"></param>
        public void UnRegisterErrorable(IErrorable errorable)
        {
            // Unregistering an errorable that was never registered is harmless: Remove returns
            // false and detaching an unattached handler does nothing.
            m_errorables.Remove(errorable);
            errorable.ErrorOccured -= ErrorableErrorOccured;
        }

        /// <summary>
        /// Forwards the original sender, not this composite, so listeners can tell which errorable
        /// failed.
        /// </summary>
        private void ErrorableErrorOccured(object sender, ErrorEventArgs args)
        {
            if (ErrorOccured != null)
                ErrorOccured(sender, args);
        }
    }
}
