using System;
using System.Collections.Generic;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Container class for operation delegates.
    /// </summary>
    /// <typeparam name="Arg">Delegate method argument</typeparam>
    public class OperationContainer<Arg>: List<OperationEntityDelegate<Arg>>
    {
        /// <summary>
        /// Invokes the delegates list until one of the delegates returns true.
        /// </summary>
        /// <param name="argument"></param>
        /// <returns>true if at least one delegate succeeded, false otherwise</returns>
        public virtual bool CreateEntity(Arg argument)
        {
            // Stops at the first delegate that returns true, so later ones do not run. With an
            // empty list it returns false.
            bool rc = false;
            foreach (OperationEntityDelegate<Arg> operation in this)
            {
                bool ret = operation(argument);
                if (ret)
                {
                    rc = ret;
                    break;
                }
            }
            return rc;
        }
    }
}
