/*
 * Tags a method, repeatably, with a name kept in a private field without an accessor.
 */
using System;

namespace TelriDor.VelraLia
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ApiMethodAttribute : Attribute
    {
        string methodName;

        public ApiMethodAttribute(string methodName)
        {
            this.methodName = methodName;
        }
    }
}
