/*
 * Initializes the preference-money selector page from its parameters: settlement-type info,
 * read-only flag, order total, whether to show the total, and the masking text for the bill total.
 */
using Galbenia.Web.Common;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BillPreferenceMoney : ParamsPagerController<BillPreferenceMoneyPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["MultAType"] = this.pageParams.ATypeInfo;
            // isOrderBill is nullable, so a missing value puts null into the context rather than
            // true or false.
            Context["isShowTotalMoney"] = !this.pageParams.isOrderBill;
            Context["OrderTotalMoney"] = this.pageParams.OrderTotalMoney;
            Context["GridReadOnly"] = this.pageParams.ReadOnly;
            Context["billtotal"] = this.GetReplaceText();
        }
        /// <summary>
        /// Returns "****" for a sale bill when sale-price viewing is off, or for a purchase bill
        /// when cost-price viewing is off. Every other case returns an empty string.
        /// </summary>
        public string GetReplaceText()
        {
            if (base.pageParams.BillType == (int)BillType.SALE_VCHTYPE)
                if (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE)
                    return "****";
            if (base.pageParams.BillType == (int)BillType.BUY_VCHTYPE)
                if (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                    return "****";
            return "";
        }
    }
}
