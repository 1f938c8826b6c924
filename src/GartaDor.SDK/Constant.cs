/*
 * Credentials shared across the SDK: the app id and secret, the AES key and IV, and the RSA
 * private key that signs requests.
 */
#nullable disable
namespace GartaDor.SDK
{
    /// <summary>
    /// 基础客户端SDK公共类
    /// </summary>
    public static class Constant
    {
        public const string HbAppID = "YOUR_APP_ID";
        public const string HbAppSecret = "YOUR_APP_SECRET";
        public const string HbAESKey = "YOUR_AES_KEY";
        public const string HbAESIVKey = "YOUR_AES_IV";
        public const string HbAppPrivateKey = "YOUR_RSA_PRIVATE_KEY";
    }
}
