namespace TelriDor.Web.Api.Encryptions
{
    /// <summary>
    /// 加密密钥
    /// </summary>
    public interface IEncryptionContentKey
    {
        /// <summary>
        /// 公钥
        /// </summary>
        string PublicKey();

        /// <summary>
        /// 私钥
        /// </summary>
        string PrivateKey();

        /// <summary>
        /// AesIV
        /// </summary>
        string AesIV();

    }
}
