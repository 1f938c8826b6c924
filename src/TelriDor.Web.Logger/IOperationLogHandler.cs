/*
 * Contract for recording a logged method call: RecordLog gets the method, its arguments, its
 * result and its OperationLogAttribute.
 */
using System.Reflection;  
 

namespace TelriDor.Web.Logger
{
    /// <summary>
    /// 方法日志处理接口
    /// </summary>
    public interface IOperationLogHandler
    {
        void RecordLog(MethodInfo methodInfo, object[] methodParams, object result, OperationLogAttribute operation);
    }
}
