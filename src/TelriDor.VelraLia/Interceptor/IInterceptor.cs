using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Interceptor {
    /// <summary>
    /// 拦截器接口
    /// </summary>
    public interface IInterceptor {

        /// <summary>
        /// 解析前触发
        /// </summary>
        /// <param name="apiParameter">被拦截方法的参数列表</param>
        void OnParsing(ApiParameter apiParameter);

        /// <summary>
        /// 解析后触发，执行前触发
        /// </summary>
        /// <param name="apiParameter">被拦截方法调用器</param>
        void OnParsed(ApiParameter apiParameter);

        /// <summary>
        /// 被拦截方法执行前触发
        /// </summary>
        void OnInvoking(ApiParameter apiParameter);

        /// <summary>
        /// 服务执行结束触发
        /// </summary>
        /// <param name="executeResult">被拦截方法调用结果</param>
        void OnInvoked(ExecuteResult executeResult);
    }
}
