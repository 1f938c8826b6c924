
/*
 * Holds internal string constants for two sets of credentials: an RSA key pair named DalleNex, and
 * the app id, app key and ERP key pair for the 天天云账台 (TTERP) API. Because they are internal const,
 * they are visible only inside this assembly, and their values are compiled into each place that
 * uses them.
 */
namespace TelriDor.Web.Api
{
    public static class ApiConstants
    {

        /// <summary>
        /// Stored in the .NET XML RSAKeyValue form, with Modulus and Exponent as Base64 elements.
        /// The ERP_PublicKey below is a bare Base64 string instead, so the two public keys have to
        /// be loaded in different ways.
        /// </summary>
        internal const string DalleNex_PublicKey
= "<RSAKeyValue><Modulus>rrdRXd+yziHzI+9kSbjLVsGC4wtQ4zBECltiveHpcrypyDdiLRLOIkJ1UwGHs4C0TxVVA7cUAuHGXaRw7HkliIjjA5GKrFXFAFG0AlMXRL4t8BrDpkxzv7z7WX6LbL6NV7Ninhmdq0TxJ2uSv+EM7sNvgnkwUXshYmXqahhbmEE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Pairs with DalleNex_PublicKey above.
        /// </summary>
        internal const string DalleNex_PrivateKey
            = "<RSA_PRIVATE_KEY_PLACEHOLDER>";





        #region 天天云账台api配置
        /// <summary>
        /// 天天云账台api app id;
        /// </summary>
        internal const string TTERP_AppID = "<APP_ID_PLACEHOLDER>";


        /// <summary>
        /// 天天云账台api app key;
        /// </summary>
        internal const string TTERP_AppKey = "<APP_KEY_PLACEHOLDER>";

        /// <summary>
        /// 云账台api ERP 公钥
        /// </summary>
        internal const string ERP_PublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAuJFCPoeKtTSH3Zq8BL8qkFObV6X5s8+ohZ9EwIzy+a6Dvtb/Poqxoztnp2RmbuUiv3JBjNigfk7Ocw7A5jalSrEmdmKLuUJBxa6WJzFqr/ImL8SVnXqhdBchcytwqkVHCd34pgvvTG8TI5xDt13sYt1BgyH/NrflJtctRBdQ+YSGylhxO8OS7geCGtdvjCD2rnuSKIKnftScOyM5DJ/Ld9LbEb5e+3VjxyDYukgvwI6ff0wBqBspWXvphNN05DX2rgf7FOMbhqF0YE6V16ueOocY7n7BqpRvPCwre29T+PAAJSZ4EXw8+1Qp5dOYs/1qDRdS/Hs/KObqIpasthgwPwIDAQAB";

        /// <summary>
        /// 云账台api ERP 私钥
        /// </summary>
        internal const string ERP_PrivateKey = "<ERP_PRIVATE_KEY_PLACEHOLDER>";
        #endregion

    }
}
