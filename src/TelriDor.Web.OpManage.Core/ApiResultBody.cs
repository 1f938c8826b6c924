/*
 * Defines the response envelope, which carries a result code, a message, the content, and signing
 * and encryption fields. Unless they are set otherwise, SignType is RSA2, EncryType is AES and
 * IsEncry is true. The non-generic form holds its content as a string, and ToBody turns it into a
 * typed envelope.
 */
using System;

namespace TelriDor.Web.OpManage.Core
{
    [Serializable]
    public class ApiResultBody<T>
    {
        /// <summary>
        /// 0为成功,其它均为失败
        /// </summary>
        public string Code
        {
            get; set;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Msg
        {
            get; set;
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        public T Content
        {
            get; set;
        }

        public string Sign
        {
            get; set;
        }

        public string TimeStamp
        {
            get; set;
        }

        public string SignType
        {
            get; set;
        } = "RSA2";

        public string EncryType
        {
            get; set;
        } = "AES";

        public bool IsEncry
        {
            get; set;
        } = true;
    }

    [Serializable]
    public class ApiResultBody : ApiResultBody<string>
    {
        /// <summary>
        /// Content is produced by ApiResultBodyExtensions.ToContentObject from this body; every
        /// other property is copied unchanged into the new typed envelope.
        /// </summary>
        public ApiResultBody<TContent> ToBody<TContent>()
        {
            var content = ApiResultBodyExtensions.ToContentObject<TContent>(this);
            return new ApiResultBody<TContent>()
            {
                Code = Code,
                EncryType = EncryType,
                IsEncry = IsEncry,
                Msg = Msg,
                Sign = Sign,
                SignType = SignType,
                TimeStamp = TimeStamp,
                Content = content
            };
        }
    }
}
