using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Signers
{
    /// <summary>
    /// 签名管理器接口
    /// </summary>
    public interface ISignerManager
    {
        /// <summary>
        /// 查询签名器
        /// </summary>
        /// <param name="apiParams">请求参数</param>
        /// <returns>签名器</returns>
        ISigner Invoker(ApiParameter apiParams);
    }
}
