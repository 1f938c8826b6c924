namespace Ac.Core.Utils
{
    /// <summary>
    /// 小数位数精度的类型，名称即 CacheDigit 的键
    /// </summary>
    public enum DigitTypeEnum
    {
        /// <summary>
        /// 金额
        /// </summary>
        Total,
        /// <summary>
        /// 数量
        /// </summary>
        Qty,
        /// <summary>
        /// 单价
        /// </summary>
        Price
    }
}
