/*
 * Decides whether the current user may perform a given action on the ask-price bill page, and
 * lists the matching permission flags for the page. Viewing is checked through the inherited
 * IsVisit. Saving a draft needs the modify right when the request carries a positive bill number
 * ID and the bill right otherwise. Modify, delete, print and export each map straight to one
 * LimitSetting flag, and any other action is allowed.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Buy.AskPriceBill
{
    public class AskPriceBillLimitValidator : ValidatorIsVisit, ILimitValidator
    {
        public bool Invoke(ILimitData data)
        {
            AskPriceBillPageParams pageParms = data.PageParams as AskPriceBillPageParams;
            var item = (AskPriceBillPagePowerItem)data.LimitEnum;
            // The arguments passed to IsVisit include both the bill right and the view right.
            if (item == AskPriceBillPagePowerItem.SeePage)
            {
                return base.IsVisit(185, pageParms.BillNumberId, "Bill_AskResponsePriceIndex", LimitSetting.LIMIT_ASK_PRICE_BILL, false, LimitSetting.LIMIT_ASK_PRICE_VIEW, false);
            }

            if (item == AskPriceBillPagePowerItem.SaveDraft)
            {

                // A bill number ID above zero requires LIMIT_ASK_PRICE_MODIFY; zero or a negative
                // ID falls back to LIMIT_ASK_PRICE_BILL.
                if (this.getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_ASK_PRICE_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_ASK_PRICE_BILL;
                }
                
            }
            else if (item == AskPriceBillPagePowerItem.Modify)
            {

                return LimitSetting.LIMIT_ASK_PRICE_MODIFY;
            }
            else if (item == AskPriceBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_ASK_PRICE_DELETE;
            }
            else if (item == AskPriceBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_ASK_PRICE_PRINT;
            }
            else if (item == AskPriceBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_ASK_PRICE_EXPORT;
            }

            // Any action not matched above is allowed.
            return true;
        }

        /// <summary>
        /// Sends the same six flags to the page under fixed keys, so the client can show or hide
        /// controls.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_ASK_PRICE_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_ASK_PRICE_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_ASK_PRICE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_ASK_PRICE_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_ASK_PRICE_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_ASK_PRICE_DELETE);
            return list;
        }
    }
}
