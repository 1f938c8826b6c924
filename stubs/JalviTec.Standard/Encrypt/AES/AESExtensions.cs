// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// AESUtils on a text.
namespace JalviTec.Standard.Encrypt.AES
{
    public static class AESExtensions
    {
        public static string ToAesEncrypt(this string text, string key, string iv, AESUtils.AesKey_Size size)
        {
            return AESUtils.Encrypt(text, key, iv, size);
        }

        public static string ToAesDescrypt(this string cipherText, string key, string iv, AESUtils.AesKey_Size size)
        {
            return AESUtils.Descrypt(cipherText, key, iv, size);
        }
    }
}
