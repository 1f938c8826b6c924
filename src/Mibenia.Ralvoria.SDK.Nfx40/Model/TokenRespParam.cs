using System;

namespace Mibenia.Ralvoria.SDK.Nfx40.Model
{
    /// <summary>
    /// 认证Token响应参数
    /// </summary>
    [Serializable]
    public class TokenRespParam
    {
        /// <summary>
        /// 获取Access Token
        /// </summary>
        public string Access_Token { get; set; }
        /// <summary>
        /// 获取认证时间
        /// </summary>
        public long Auth_Time { get; set; }
        /// <summary>
        /// Token过期时间
        /// </summary>
        public long Expires_At { get; set; }
        /// <summary>
        /// 认证类型
        /// </summary>
        public string Token_Type { get; set; } = "Bearer";
    }
}
