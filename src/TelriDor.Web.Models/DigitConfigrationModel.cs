namespace TelriDor.Web.Models
{
    /// <summary>
    /// 小数位配置model
    /// </summary>
    public class DigitConfigrationModel
    {
        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public int Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public int Discount { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public int Tax { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public int ExchangeRate { get; set; }
        /// <summary>
        /// 百分比
        /// </summary>
        public int Percentage { get; set; }
        /// <summary>
        /// 单位换算率
        /// </summary>
        public int TranslateRate { get; set; }
        /// <summary>
        /// 数量格式
        /// </summary>
        public int QtyNumberFormat { get; set; }
        /// <summary>
        /// 单价格式
        /// </summary>
        public int PriceNumberFormat { get; set; }
        /// <summary>
        /// 金额格式
        /// </summary>
        public int TotalNumberFormat { get; set; }
        /// <summary>
        /// 折扣格式
        /// </summary>
        public int DiscountNumberFormat { get; set; }
        /// <summary>
        /// 税率格式
        /// </summary>
        public int TaxNumberFormat { get; set; }
        /// <summary>
        /// 汇率格式
        /// </summary>
        public int ExchangeRateNumberFormat { get; set; }
        /// <summary>
        /// 百分比格式
        /// </summary>
        public int PercentageNumberFormat { get; set; }
        /// <summary>
        /// 单位换算率格式
        /// </summary>
        public int TranslateRateNumberFormat { get; set; }
        /// <summary>
        /// 初始化类的新实例
        /// </summary>
        public DigitConfigrationModel() { }
    }
}
