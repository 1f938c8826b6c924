namespace TelriDor
{
    /// <summary>
    /// 数字格式位数类型
    /// </summary>
    public enum DigitType
    {
        /// <summary>
        /// 数量
        /// </summary>
        Qty = 0,
        /// <summary>
        /// 价格
        /// </summary>
        Price = 1,
        /// <summary>
        /// 总价
        /// </summary>
        Total = 2,
        /// <summary>
        /// 金额
        /// </summary>
        Discount = 3,
        /// <summary>
        /// 税额
        /// </summary>
        Tax = 4,
        /// <summary>
        /// 外币汇率
        /// </summary>
        ExchangeRate = 5,
        /// <summary>
        /// 百分比
        /// </summary>
        Percentage = 6,
        /// <summary>
        /// 转换率
        /// </summary>
        TranslateRate = 7,

    }
}
