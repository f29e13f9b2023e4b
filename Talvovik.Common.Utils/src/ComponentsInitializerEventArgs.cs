/*
 * Event data that carries one IInitializationObject, given at construction, to an event's
 * handlers. The object cannot be changed afterwards.
 */
using System;
using System.Windows.Forms;

namespace Talvovik.Common.Utils
{
    public class ComponentsInitializerEventArgs : EventArgs
    {
        IInitializationObject m_initializationObject;

        public ComponentsInitializerEventArgs(IInitializationObject initializationObject)
        {
            m_initializationObject = initializationObject;
        }

        public IInitializationObject InitializationObject
        {
            get
            {
                return m_initializationObject;
            }
        }
    }
}
