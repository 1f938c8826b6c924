using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Interceptor
{
    /// <summary>
    /// 拦截器接口
    /// </summary>
    public interface IInterceptor
    {
        /// <summary>
        /// 解析前执行
        /// </summary>
        void OnParsing(ApiParameter apiParameter);

        /// <summary>
        /// 解析后执行
        /// </summary>
        void OnParsed(ApiParameter apiParameter);

        /// <summary>
        /// 执行前执行
        /// </summary>
        void OnInvoking(ApiParameter apiParameter);

        /// <summary>
        /// 执行后执行
        /// </summary>
        void OnInvoked(ApiResultInfo result);
    }
}
