/*
 * Method attribute carrying the container name of the handler that records the operation.
 */
namespace TelriDor.Web.Logger
{
    using System;

    [AttributeUsage(AttributeTargets.Method,AllowMultiple =false)]
    public class OperationLogAttribute:Attribute
    {
        public string IocOperationLogHandlerName;
    }
}
