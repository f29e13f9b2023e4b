/*
 * Finds a public method by exact, case-sensitive name on an object's runtime type; when several
 * overloads share the name, the last one GetMethods lists is returned, and null when none matches.
 */
using System;
using System.Reflection;

namespace Talvovik.Common.Utils
{
    public class ReflectionUtils
    {
        public static MethodInfo GetMethodInfo(object instance, string methodName)
        {
            MethodInfo mInfo = null;
            MethodInfo[] miArray = instance.GetType().GetMethods();

            foreach (MethodInfo mi in miArray)
            {
                if (mi.Name.Equals(methodName))
                {
                    mInfo = mi;
                }
            }
            return mInfo;

        }        
    }
}
