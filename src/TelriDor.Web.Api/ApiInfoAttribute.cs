/*
 * Two attributes that each keep the string passed to their constructor in a private field. One can
 * be applied several times to a class and is inherited; the other can be applied several times to
 * a method.
 */
using System;

namespace TelriDor.Web.Api
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class ApiInfoAttribute : Attribute
    {
        private string methodPath;

        public ApiInfoAttribute(string methodPath)
        {
            this.methodPath = methodPath;
        }
    }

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
