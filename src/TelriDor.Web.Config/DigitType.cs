namespace TelriDor.Web.Config
{
    /// <summary>
    /// 數值類型列舉。
    /// </summary>
    public enum DigitType
    {
        /// <summary>
        /// 項目數量。
        /// </summary>
        Qty,
        /// <summary>
        /// 幣別單價。
        /// </summary>
        Price,
        /// <summary>
        /// 交易金額。
        /// </summary>
        Total,
        /// <summary>
        /// 交易金額折扣。
        /// </summary>
        Discount,
        /// <summary>
        /// 交易金額稅額。
        /// </summary>
        Tax,
        /// <summary>
        /// 幣別匯率。
        /// </summary>
        ExchangeRate,
        /// <summary>
        /// 折扣百分比。
        /// </summary>
        Percentage,
        /// <summary>
        /// 匯率。
        /// </summary>
        TranslateRate
    }
}
