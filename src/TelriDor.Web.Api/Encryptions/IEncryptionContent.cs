namespace TelriDor.Web.Api.Encryptions
{
    /// <summary>
    /// 加密内容提供程序接口
    /// </summary>
    public interface IEncryptionContent
    {
        /// <summary>
        /// 加密内容提供程序名称
        /// </summary>
        /// <remarks>
        /// 加密内容类型不区分大小写
        /// </remarks>
        string Name();


        /// <summary>
        /// 解密内容
        /// </summary>
        /// <param name="source">待解密数据</param>
        /// <param name="Key">解密密钥</param>
        /// <returns></returns>
        string Decrypt(string source, IEncryptionContentKey Key);

        /// <summary>
        /// 加密内容
        /// </summary>
        /// <param name="source">待加密数据</param>
        /// <param name="Key">加密密钥</param>
        /// <returns></returns>
        string Encrypt(string source, IEncryptionContentKey Key);

   


    }
}
