/*
 * Declares a single callback taking a target, reflected method, arguments and exception.
 */
using System;
using System.Reflection;

namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    public interface IMehthodException
    {
        void ExceptionInvoke(object target, MethodInfo methodInfo, object[] methodParams, Exception e);
    }
}
