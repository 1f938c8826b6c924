using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Invoker {
    /// <summary>
    /// 接口Api调用程序
    /// </summary>
    public interface IApiInvoker {

        /// <summary>
        /// 执行服务
        /// </summary>
        /// <param name="apiParam"></param>
        /// <returns></returns>
        ExecuteResult Invoke(ApiParameter apiParam);
    }
}
