/*
 * Envelope of one request: app id, encrypted content, timestamp, sign and version. It defaults to
 * charset utf-8, AES encryption and RSA2 (SHA-256) signing; every other field starts null.
 */
#nullable disable
namespace GartaDor.SDK
{
    /// <summary>
    /// 请求报文: RequestObject 签名、加密后的内容 (应答为 ApiResultBody)
    /// </summary>
    public class RequestCoreBody
    {
        public string AppID { get; set; }
        public string Content { get; set; }
        public string Timestamp { get; set; }
        public string Sign { get; set; }
        public string Version { get; set; }
        public string Charset { get; set; } = "utf-8";
        public string EncryType { get; set; } = "AES";
        public string Format { get; set; }
        public string SignType { get; set; } = "RSA2";
    }
}
