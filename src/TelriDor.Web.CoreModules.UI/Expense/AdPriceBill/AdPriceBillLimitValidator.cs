/*
 * Answers permission checks for the price-adjustment page. DataBind exposes the eight change-price
 * limit settings under fixed keys, and Invoke maps each AdPriceBillPagePowerItem to the limit
 * setting that grants it. Viewing the page goes through the inherited IsVisit check against
 * Bill_AdjustPriceIndex.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.AdPriceBill
{
    public class AdPriceBillLimitValidator : ValidatorIsVisit, TelriDor.Web.Core.Operator.ILimitValidator, Galbenia.Dependency.ITransientDependency, TelriDor.Web.Core.Pages.IPageContextWithLimitSettings
    {
        public BinderLimitList DataBind(TelriDor.Web.Core.Pages.IPageController controller)
        {
            var list = new BinderLimitList();
            // Each key is paired with its change-price LimitSetting; these are the same settings
            // that Invoke checks for each action.
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_CHANGE_PRICE_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_CHANGE_PRICE_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_CHANGE_PRICE_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_CHANGE_PRICE_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_CHANGE_PRICE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_CHANGE_PRICE_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_CHANGE_PRICE_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_CHANGE_PRICE_DELETE);
            return list;
        }

        public bool Invoke(TelriDor.Web.Core.Operator.ILimitData data)
        {
            // Only the SeePage branch below reads these params, for their BillNumberId.
            var param = data.PageParams as AdPriceBillPageParams;
            var powerItem = (AdPriceBillPagePowerItem)data.LimitEnum;
            // SeePage delegates to IsVisit with this bill type, the requested bill id, and the
            // bill, load and view limits.
            if (powerItem == AdPriceBillPagePowerItem.SeePage)
                return IsVisit((int)BillType.CHANGE_PRICE_VCHTYPE, param.BillNumberId, "Bill_AdjustPriceIndex", 
                    LimitSetting.LIMIT_CHANGE_PRICE_BILL,
                    LimitSetting.LIMIT_CHANGE_PRICE_LOAD, LimitSetting.LIMIT_CHANGE_PRICE_VIEW);
          
            if (powerItem == AdPriceBillPagePowerItem.SaveDraft)
            {
                // Saving a draft needs the modify limit when getBillNumberID yields a positive id,
                // and the new-bill limit when it yields 0 or less.
                if (getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_CHANGE_PRICE_MODIFY;
                else
                    return LimitSetting.LIMIT_CHANGE_PRICE_BILL;
            }
            else if (powerItem == AdPriceBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_CHANGE_PRICE_MODIFY;
            }
            else if (powerItem == AdPriceBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_CHANGE_PRICE_PASS;
            }
            else if (powerItem == AdPriceBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_CHANGE_PRICE_LOAD;
            }
            else if (powerItem == AdPriceBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_CHANGE_PRICE_DELETE;
            }
            else if (powerItem == AdPriceBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_CHANGE_PRICE_PRINT;
            }
            else if (powerItem == AdPriceBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_CHANGE_PRICE_EXPORT;
            }
            else
            {
                // Any power item not listed above is allowed without a limit check.
                return true;
            }
        }
    }
}
