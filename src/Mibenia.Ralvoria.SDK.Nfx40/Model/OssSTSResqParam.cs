using System;

namespace Mibenia.Ralvoria.SDK.Nfx40.Model
{
    /// <summary>
    /// 阿里云的临时凭证
    /// </summary>
    [Serializable]
    public class OssSTSResqParam
    {
        /// <summary>
        /// 服务器端点
        /// </summary>
        public string EndPoint { get; set; }
        /// <summary>
        /// 桶名
        /// </summary>
        public string BucketName { get; set; }
        /// <summary>
        /// 临时访问凭据ID
        /// </summary>
        public string AccessKeyId { get; set; }
        /// <summary>
        /// 临时访问凭据秘钥
        /// </summary>
        public string AccessKeySecret { get; set; }
        /// <summary>
        /// 临时访问身份令牌
        /// </summary>
        public string SecurityToken { get; set; }
    }
}
