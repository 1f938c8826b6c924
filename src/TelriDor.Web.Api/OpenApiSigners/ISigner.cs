using Galbenia.Web.Api;

namespace TelriDor.Web.Api.OpenApiSigners
{
    /// <summary>
    /// 签名工具接口
    /// </summary>
    public interface ISigner
    {
        /// <summary>
        /// 名称
        /// </summary>
        /// <returns>签名器名称</returns>
        string SignerName();

        /// <summary>
        /// 版本
        /// </summary>
        /// <returns>签名器版本</returns>
        string SignerVersion();

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="content">带签名内容</param>
        ///  <param name="parameter">签名私钥</param>
        /// <returns>签名</returns>
        string Sign(string content, ApiParameter parameter);

        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="sign">签名</param>
        /// <param name="content">原始内容</param>
         /// <param name="parameter">签名公钥</param>
        /// <returns>是否通过</returns>
        bool CheckSign(string sign, string content, ApiParameter parameter);
    }

}
