/*
 * Dispatches a parsed API call to the invoker for its service; only services tagged WLTApi are
 * run, through WLTApiInvoker, using the resolved service type, method name and raw parameter
 * values.
 */
using TelriDor.VelraLia.Descriptor;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Management;
using TelriDor.VelraLia.Invoker.WLT;
using TelriDor.VelraLia.Validation;

namespace TelriDor.VelraLia.Invoker
{
    /// <summary>
    /// 处理业务接口
    /// </summary>
    public class ApiInvoker:IApiInvoker
    {
        /// <summary>
        /// 过程调用
        /// </summary>
        /// <param name="apiParam"></param>
        /// <returns></returns>
        public ExecuteResult Invoke(ApiParameter apiParam)
        {
            // Starts as an Error result with an empty message, and this is what comes back for any
            // service code other than WLTApi.
            ExecuteResult rs = new ExecuteResult(ApiCode.Error, "");
            //请求方法所属服务
            if (apiParam.MethodDescriptor.ServiceCode == ServiceCode.WLTApi)
                rs = new WLTApiInvoker(apiParam.MethodDescriptor.ServiceType, apiParam.MethodDescriptor.Method.Name, apiParam.MethodDescriptor.ParameterValues).Invoke();

            return rs;
        }
    }
}
