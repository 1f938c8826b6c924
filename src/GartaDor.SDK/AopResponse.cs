/*
 * Base for service replies: every field is a plain settable property, and IsError derives from
 * Code alone.
 */
using System;

namespace GartaDor.SDK
{
    /// <summary>
    /// 授权服务应答的基类：Code为0表示成功，其他为服务端错误码，Msg为说明；
    /// Body为应答原文，Content/Sign/AesKey为加密内容、签名与内容密钥
    /// </summary>
    [Serializable]
    public abstract class AopResponse
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public string Body { get; set; }

        public string Content { get; set; }

        public string Sign { get; set; }

        public string AesKey { get; set; }

        /// <summary>
        /// Code 0, which is also the default when unset, means success. Any other value, negative
        /// included, is an error.
        /// </summary>
        public bool IsError
        {
            get { return Code != 0; }
        }
    }
}
