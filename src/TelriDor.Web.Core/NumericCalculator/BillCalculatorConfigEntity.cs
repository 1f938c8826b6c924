/*
 * Holds a bill calculator setting: a foreign-currency flag and a currency info property that has
 * no access modifier, so it is private to the class.
 */
using TelriDor.Web.Models.Currency;

namespace TelriDor.Web.Core.NumericCalculator
{
    public class BillCalculatorConfigEntity : IEntity
    {
        /// <summary>
        /// 是否外币
        /// </summary>
        public bool IsForeignCurrency { get; set; }

        /// <summary>
        /// 币种信息
        /// </summary>
        CurrencyBaseInfoEntity Currency { get; set; }
    }
}
