/*
 * Plain holder pairing the signed source text with its signature.
 */
namespace GartaDor.SDK
{
    /// <summary>
    /// 应答中被签名的原文与其签名
    /// </summary>
    public class SignItem
    {
        public string SignSourceData { get; set; }

        public string Sign { get; set; }
    }
}
