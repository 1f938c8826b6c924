/*
 * Carries one API response as plain strings (code, message, content, signature, timestamp); the
 * scheme labels default to "RSA2" and "AES", and content is marked encrypted by default.
 */
using System;

#nullable disable
namespace GartaDor.SDK
{
    /// <summary>
    /// 通信返回结果定义
    /// </summary>
    [Serializable]
    public class ApiResultBody
    {
        public string Code { get; set; }
        public string Msg { get; set; }
        public string Content { get; set; }
        public string Sign { get; set; }
        public string TimeStamp { get; set; }
        public string SignType { get; set; } = "RSA2";
        public string EncryType { get; set; } = "AES";
        public bool IsEncry { get; set; } = true;

        public ApiResultBody()
        {
        }
    }
}
