/*
 * Marker attribute with no data, allowed at most once per method.
 */
using System;

namespace TelriDor.Web.Api.Dto
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class IgnoreTokenAttribute : Attribute
    {
    }
}
