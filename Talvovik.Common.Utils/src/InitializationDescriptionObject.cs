/*
 * Holds a task's identity, description, dependency names and a given state without doing any work,
 * since both hooks are empty. TaskLastState reports the constructed state combined with the
 * optional additional state. InitializationObjectBase.ReportTaskFinished builds one as the sender
 * for a reported piece of work.
 */
namespace Talvovik.Common.Utils
{
    public class InitializationDescriptionObject : InitializationObjectBase
    {
        public InitializationDescriptionObject(int group, int id, string groupIdString, string idString, string description, string[] dependsOn, TaskState taskState) : this(group, id, groupIdString, idString, description, dependsOn, taskState, TaskState.None)
        {}
        
        /// <summary>
        /// Parent and log are passed as null. Calling Init on this object resets both states to
        /// None and, with the empty hook, then reports Ok. The state set here therefore lasts only
        /// until an Init.
        /// </summary>
        public InitializationDescriptionObject(int group, int id, string groupIdString, string idString, string description, string[] dependsOn, TaskState taskState, TaskState additionalTaskState):base
            (null,null,new InitializationIdentityObjectBase (groupIdString,idString,group,id))
        {
            m_description = description;
            m_dependsOn = dependsOn;
            TaskLastState = taskState;
            m_additionalTaskState = additionalTaskState;
        }

        public override TaskState TaskLastState
        {
            get
            {
                //return the base task state with any additional state
                if (m_additionalTaskState != TaskState.None) return m_taskLastState | m_additionalTaskState;
                return m_taskLastState;
            }
            set
            {
                m_taskLastState = value;
            }
        }

        #region InitializationObjectBase Members
		protected override void TerminateInternal()
		{
		}
		protected override void InitInternal()
		{
		}
		#endregion
    }
}
