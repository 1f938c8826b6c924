using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api
{
    /// <summary>
    /// 公共Api接口
    /// </summary>
    public interface IOpenApi
    {
        /// <summary>
        /// 初始化绑定
        /// </summary>
        void IocBinding(IIocManager ioc);

        /// <summary>
        /// 调用
        /// </summary>
        /// <param name="apiParameter">参数</param>
        /// <returns>请求结果</returns>
        ApiResponse Invoke(ApiParameter apiParameter);
    }
}
