/*
 * Decides whether a sale-bill page action is allowed and lists the sale limit settings for binding
 * to the page. Invoke first checks the initial-search flag in the page parameters, then picks the
 * setting that matches the action carried in the limit data. DataBind returns the sale settings
 * keyed by binding names and does not depend on the controller passed in.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleBill
{
    public class SaleBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as SaleBillPageParams;
            // When Ini is 1, the action is not looked at and only the initial bill-search setting
            // decides, so every action gets the same answer on that request.
            if (pageParams.Ini == 1)
                return LimitSetting.LIMIT_INI_BILL_SEARCH;

            // An action value with no matching branch below falls through to the final else and is
            // allowed.
            SaleBillPagePowerItem item = (SaleBillPagePowerItem)data.LimitEnum;
            if (item == SaleBillPagePowerItem.SeePage)
            {
                // Page viewing is left to the inherited IsVisit check, which is given the bill id,
                // a page key and the bill, load and view settings.
                return IsVisit(11, pageParams.BillNumberId, "Bill_SaleIndex",
                    LimitSetting.LIMIT_SALE_BILL,
                    LimitSetting.LIMIT_SALE_LOAD,
                    LimitSetting.LIMIT_SALE_VIEW, true);
            }
            else if (item == SaleBillPagePowerItem.SaveDraft)
            {
                // Saving a draft of a bill whose id is above zero needs the modify setting; an id
                // of zero or less needs the bill setting instead.
                if (this.getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_SALE_MODIFY;
                return LimitSetting.LIMIT_SALE_BILL;
            }
            else if (item == SaleBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_SALE_MODIFY;
            else if (item == SaleBillPagePowerItem.Pass)
                return LimitSetting.LIMIT_SALE_PASS;
            else if (item == SaleBillPagePowerItem.Load)
                return LimitSetting.LIMIT_SALE_LOAD;
            else if (item == SaleBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_SALE_DELETE;
            else if (item == SaleBillPagePowerItem.Print)
                return LimitSetting.LIMIT_SALE_PRINT;
            else if (item == SaleBillPagePowerItem.Import)
                return LimitSetting.LIMIT_SALE_IMPORT;
            else if (item == SaleBillPagePowerItem.Export)
                return LimitSetting.LIMIT_SALE_EXPORT;
            else
                return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Eight settings are added and import is not among them, though Invoke does check it.
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SALE_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SALE_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SALE_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SALE_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SALE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SALE_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SALE_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SALE_DELETE);
            return list;
        }
    }
}
