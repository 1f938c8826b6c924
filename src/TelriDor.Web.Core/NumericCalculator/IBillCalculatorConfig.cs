using TelriDor.Web.Models.Currency;

namespace TelriDor.Web.Core.NumericCalculator
{
    public interface IBillCalculatorConfig
    {
        // Global config

        /// <summary>
        /// 统顶货币相关参数
        /// </summary>
        CurrencyBaseInfoEntity Currency { get; set; }

        /// <summary>
        /// 金额是否进位
        /// </summary>
        bool Rounding { get; set; }

        // Item Config

        int BuyBaseCalcuRule { get; set; }   // 0:全部倒扣 1:倒扣(税、折扣)  2:倒扣(折扣)
        /// <summary>
        /// Both rules use the same codes, 0, 1 and 2. Discount and Tax below are nullable, so null
        /// means not set for the item.
        /// </summary>
        int SaleBaseCalcuRule { get; set; }  // 0:全部倒扣 1:倒扣(税、折扣)  2:倒扣(折扣)

        /// <summary>
        /// 单品折扣
        /// </summary>
        decimal? Discount { get; set; }

        /// <summary>
        /// 单品税率
        /// </summary>
        decimal? Tax { get; set; }

    }
}
