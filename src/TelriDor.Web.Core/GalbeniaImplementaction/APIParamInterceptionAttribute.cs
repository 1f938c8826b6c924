using System;

namespace TelriDor.Web.Core.GalbeniaImplementaction
{
    /// <summary>
    /// Put on a controller method: Execute sees, and may change, the method's parameters before
    /// the method runs (ControllerMethodIntercept calls it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public abstract class APIParamInterceptionAttribute : Attribute
    {
        public abstract void Execute(object[] methodParams);
    }
}
