namespace TelriDor.Common.Encrypt.RSA
{
    /// <summary>
    /// 使用自己生成的证书时对应的加密模式
    /// RSA只能采用SHA1进行签名，RSA2只能采用SHA256进行签名
    /// </summary>
    public enum RSAType
    {
        /// <summary>
        /// 证书类型
        /// </summary>
        RSA,
        /// <summary>
        /// RSA2
        /// </summary>
        RSA2
    }
}
