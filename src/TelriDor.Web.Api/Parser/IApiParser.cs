using TelriDor.Web.Api.Descriptor;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Parser
{
    /// <summary>
    /// 请求解析器接口
    /// </summary>
    public interface IApiParser
    {
        /// <summary>
        /// 解析请求
        /// </summary>
        /// <param name="parameter">请求参数</param>
        /// <returns>请求执行方法描述</returns>
        ApiMethodDescriptor Parse(ApiParameter parameter);
    }
}
