namespace TelriDor.Web.Api.OpenApiSigners
{
    /// <summary>
    /// 签名管理器接口
    /// </summary>
    public interface ISignerManager
    {
        /// <summary>
        /// 查询签名器
        /// </summary>
        /// <param name="signerName">签名器名称</param>
        /// <returns>签名器</returns>
        ISigner Invoker(string signerName);
    }
}
