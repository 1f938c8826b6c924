using Galbenia.AutoMappers;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    /// <summary>
    /// Digit and rounding settings for one account set. AccountSettingDto is mapped from this type
    /// and from AccountManageDto, and its numeric fields share these exact names, so a rename here
    /// must be made there as well. Each XxxNumberFormat pairs with the digit count of the same
    /// prefix, for example Qty with QtyNumberFormat. These are int values that default to zero when
    /// a row does not supply them.
    /// </summary>
    public class DigitConfigrationDto
    {
        /// <summary>
        /// 数量保留位数
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// 单价保留小数位数
        /// </summary>
        public int Price { get; set; }
        /// <summary>
        /// 金额保留位数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 价格保留小数位数
        /// </summary>
        public int Discount { get; set; }
        /// <summary>
        /// 税额保留小数位数
        /// </summary>
        public int Tax { get; set; }
        /// <summary>
        /// 汇率保留小数位数
        /// </summary>
        public int ExchangeRate { get; set; }
        /// <summary>
        /// 百分比保留小数位数
        /// </summary>
        public int Percentage { get; set; }
        /// <summary>
        /// 换算率保留小数位数
        /// </summary>
        public int TranslateRate { get; set; }
        /// <summary>
        /// 数量四舍五入方式
        /// </summary>
        public int QtyNumberFormat { get; set; }
        /// <summary>
        /// 单价四舍五入方式
        /// </summary>
        public int PriceNumberFormat { get; set; }
        /// <summary>
        /// 金额四舍五入方式
        /// </summary>
        public int TotalNumberFormat { get; set; }
        /// <summary>
        /// 价格四舍五入方式
        /// </summary>
        public int DiscountNumberFormat { get; set; }
        /// <summary>
        /// 税额四舍五入方式
        /// </summary>
        public int TaxNumberFormat { get; set; }
        /// <summary>
        /// 汇率四舍五入方式
        /// </summary>
        public int ExchangeRateNumberFormat { get; set; }
        /// <summary>
        /// 百分比四舍五入方式
        /// </summary>
        public int PercentageNumberFormat { get; set; }
        /// <summary>
        /// 换算率四舍五入方式
        /// </summary>
        public int TranslateRateNumberFormat { get; set; }
    }
}
