/*
 * Base for a component that builds its own list of initialization objects.
 * GetInitializationObjectsList calls the derived CreateInitializationListInternal and returns the
 * shared flat list. The add helpers can also file each object under a named key for
 * GetInitializationObjectsListByKey. Errors are announced through ErrorOccured with this component
 * as sender.
 */
using System;
using System.Collections.Generic;

using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
	public abstract class SystemComponentBase : ISystemComponent, IErrorable
	{
		/// <summary>
		/// Returned by reference, so callers of GetInitializationObjectsList see and can change
		/// this same list.
		/// </summary>
		protected List<IInitializationObject> m_initializationObjects;
		protected Dictionary<string, List<IInitializationObject>> m_initializationObjectsDictionary;

		#region IErrorable
		public event ErrorEventHandler<Talvovik.Common.Utils.ErrorEventArgs> ErrorOccured;
		#endregion
        protected SystemComponentBase()
        {
			m_initializationObjects = new List<IInitializationObject>();
			m_initializationObjectsDictionary = new Dictionary<string,List<IInitializationObject> >();
        }
        /// <summary>
        /// The builder runs on every call and nothing clears the flat list in between. Only the
        /// type check on adding keeps repeated builds from piling up copies.
        /// </summary>
        public virtual List<IInitializationObject> GetInitializationObjectsList()
        {
            CreateInitializationListInternal();
            return m_initializationObjects;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key never used in an add, and ArgumentNullException
        /// for null.
        /// </summary>
        public List<IInitializationObject> GetInitializationObjectsListByKey(string initializationObjectsListKey)
        {
            return m_initializationObjectsDictionary[initializationObjectsListKey];
        }

        protected  void AddInitializationsToList(IInitializationObject initializationObject, string initializationListkey)
        {
            AddSingleInitializationObject(initializationObject, initializationListkey);
        }

        protected void AddInitializationsToList(IInitializationObject initializationObject)
        {
            AddInitializationsToList(initializationObject, null);
        }

        /// <summary>
        /// A null or empty key puts the object in the flat list only. Keyed lists accept
        /// duplicates. The flat list rejects an object whose type equals or derives from the type
        /// of an object already in it.
        /// </summary>
        protected void AddSingleInitializationObject(IInitializationObject initializationObject, string initializationListkey)
        {
            if (false == String.IsNullOrEmpty(initializationListkey))
            {
                if (false == m_initializationObjectsDictionary.ContainsKey(initializationListkey))
                {
                    m_initializationObjectsDictionary[initializationListkey] = new List<IInitializationObject>();
                }
                m_initializationObjectsDictionary[initializationListkey].Add(initializationObject);
            }
            if (false == ContainsInitializationObject(initializationObject))
            {
                m_initializationObjects.Add(initializationObject);
            }
        }

        protected void AddSingleInitializationObject(IInitializationObject initializationObject)
        {
            AddSingleInitializationObject(initializationObject, null);
        }

        /// <summary>
        /// Example: with an A in the list, a B deriving from A counts as present, because
        /// typeof(A).IsAssignableFrom(typeof(B)) is true. With a B in the list, an A counts as
        /// absent and is added. A second instance of the same type always counts as present.
        /// </summary>
        private bool ContainsInitializationObject(IInitializationObject initializationObject)
        {
            Type paramInitializationObjectType = initializationObject.GetType();
            foreach (IInitializationObject currentObject in m_initializationObjects)
            {
                if (currentObject.GetType().IsAssignableFrom(paramInitializationObjectType))
                {
                    return true;
                }
            }

            return false;
        }

        protected abstract void CreateInitializationListInternal();
        

        /// <summary>
        /// Raises with this component as sender; nothing happens without subscribers.
        /// </summary>
        protected void OnErrorEventOccured(IError error)
        {
            if (ErrorOccured != null)
            {
                ErrorOccured(this, new Talvovik.Common.Utils.ErrorEventArgs(error));
            }

        }

    }
}
