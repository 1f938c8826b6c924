using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Signers
{
    /// <summary>
    /// 请求签名基类
    /// </summary>
    public abstract class Signer : ISigner
    {
        /// <summary>
        /// 请求签名
        /// </summary>
        /// <param name="content">签名内容</param>
        /// <param name="parameter">Api请求参数</param>
        /// <returns>签名后的HASH值</returns>
        public abstract string Sign(string content, ApiParameter parameter);

        /// <summary>
        /// 获取签名名称
        /// </summary>
        /// <returns>签名名称</returns>
        public abstract string SignerName();

        /// <summary>
        /// 获取签名版本
        /// </summary>
        /// <returns>签名版本</returns>
        public abstract string SignerVersion();

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="sign">签名HASH值</param>
        /// <param name="content">签名前内容</param>
        /// <param name="parameter">Api请求参数</param>
        /// <returns>签名是否有效</returns>
        public abstract bool CheckSign(string sign, string content,ApiParameter parameter);
    }
}
