/*
 * Builds a signed, encrypted request from a content object. ToRequestData serializes the object to
 * JSON and stamps the app id and a millisecond timestamp. It then signs the fields over the
 * plaintext JSON, and only after that replaces Content with its AES ciphertext.
 */
using GartaDor.SDK.Util;
using TelriDor;
using TelriDor.Common.Encrypt.AES;

using System;
using System.Collections.Generic;

#nullable disable
namespace GartaDor.SDK
{
    public class RequestObject<T> where T : new()
    {
        public T ContentObject { get; private set; }
        public string Content { get; private set; }

        public RequestObject(T contentObject)
        {
            this.ContentObject = contentObject;
        }

        public RequestCoreBody ToRequestData()
        {
            var body = ContentObject.ToJsonString(null, true);
            var result = new RequestCoreBody
            {
                AppID = Constant.HbAppID,
                Content = body,
                Timestamp = DateTime.Now.FormatMillisecond(),
            };
            // The signature is taken while Content still holds the plaintext JSON. The next step
            // overwrites Content, so swapping the two steps would sign the ciphertext instead.
            result.Sign = ToSign(result);
            result.Content = ToEncrypt(body);
            return result;
        }

        /// <summary>
        /// AES加密密文
        /// </summary>
        private string ToEncrypt(string content)
        {
            // Blank or whitespace JSON becomes an empty string rather than ciphertext.
            if (string.IsNullOrWhiteSpace(content))
            {
                return string.Empty;
            }
            var result = AESUtils.Encrypt(content, Constant.HbAppSecret, Constant.HbAESIVKey);
            return result;
        }

        /// <summary>
        /// 计算签名
        /// </summary>
        public string ToSign(RequestCoreBody query)
        {
            // Signs nine named fields, including the app secret, by passing GetSignContent's
            // result to RSASignCharSet with "utf-8" and "RSA2". Version, charset, encryption type,
            // format and sign type are taken from the body's own values.
            var paras = new Dictionary<string, string>();
            paras.Add("appid", Constant.HbAppID);
            paras.Add("appsecret", Constant.HbAppSecret);
            paras.Add("content", query.Content);
            paras.Add("timestamp", query.Timestamp);
            paras.Add("version", query.Version);
            paras.Add("charset", query.Charset);
            paras.Add("encrytype", query.EncryType);
            paras.Add("format", query.Format);
            paras.Add("signtype", query.SignType);
            var sign = Signature.RSASignCharSet(Signature.GetSignContent(paras), Constant.HbAppPrivateKey, "utf-8", false, "RSA2");
            return sign;
        }
    }
}
