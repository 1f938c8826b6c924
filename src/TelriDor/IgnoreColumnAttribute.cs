/*
 * Attribute carrying no data, allowed at most once on each property.
 */
using System;
namespace TelriDor
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IgnoreColumnAttribute : System.Attribute
    {
        public IgnoreColumnAttribute()
        {
           
        }
    }
}
