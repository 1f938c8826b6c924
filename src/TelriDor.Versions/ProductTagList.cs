/*
 * Product tags whose numeric values match the configured product ID parsed by ProductTag.
 */
namespace TelriDor.Versions
{
    /// <summary>
    /// 产品切换使用
    /// </summary>
    public enum ProductTagList
    {
        S9 = 9,
        S6 = 6,
        S3 = 3,
        S1 = 1,
        S0 = 0
    }
}
