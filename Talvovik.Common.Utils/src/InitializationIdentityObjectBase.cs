/*
 * Holds a group identity and an item identity, each as both a string and an integer, fixed at
 * construction and exposed read-only through IInitializationIdentityObject.
 */
using Talvovik.Common.Interfaces;

namespace Talvovik.Common.Utils
{
    public class InitializationIdentityObjectBase : IInitializationIdentityObject 
    {
        private string m_groupIdString;
        private string m_idString;
        private int m_groupId;
        private int m_id;
        /// <summary>
        /// The string and integer forms are stored as given; nothing checks that they describe the
        /// same identity.
        /// </summary>
        public InitializationIdentityObjectBase(string groupIdString, string idString, int groupId, int id)
        {
            m_groupIdString = groupIdString;
            m_idString = idString;
            m_groupId = groupId;
            m_id = id;            
        }

        public string GroupIDString
        {
            get { return m_groupIdString; }            
        }

        public string IDString
        {
            get { return m_idString; }
        }

        public int GroupID
        {
            get { return m_groupId; }
        }

        public int ID
        {
            get { return m_id; }
        }
    }
}
