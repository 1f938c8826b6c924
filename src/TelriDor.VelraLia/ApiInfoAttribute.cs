/*
 * Marks a class, possibly several times and inherited by subclasses, with a method path kept in a
 * private field.
 */
using System;

namespace TelriDor.VelraLia
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ApiInfoAttribute : Attribute
    {
        string methodPath;
        public ApiInfoAttribute(string methodPath)
        {
            this.methodPath = methodPath;
        }
    }
}
