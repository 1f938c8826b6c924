using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Invoker.Basic {
    /// <summary>
    /// 基础调用程序
    /// </summary>
    public interface IBasicInvoker {

        /// <summary>
        /// 执行服务
        /// </summary>
        /// <returns></returns>
        ExecuteResult Invoke();
    }
}
