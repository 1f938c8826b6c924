/*
 * Decides whether the current user may perform a given action on the sale-back bill page, and
 * supplies the same permission flags to the page. Invoke reads the page parameters and the
 * requested action from the limit data, then maps that action to one LimitSetting boolean.
 * DataBind gathers the eight sale-back flags under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleBackBill
{
    public class SaleBackBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// Returns the permission for the requested action as a boolean taken straight from
        /// LimitSetting, or from the base visit check for page viewing.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            var pp = data.PageParams as SaleBackBillPageParams;
            // When Ini is 1, the initial bill-search permission alone decides the result, before
            // the requested action is looked at.
            if (pp.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            var fmt = (SaleBackBillPagePowerItem)data.LimitEnum;
            switch (fmt)
            {
                case SaleBackBillPagePowerItem.SeePage:
                    // Page viewing goes to the base IsVisit check with the bill id, the page key,
                    // and the bill, load and view flags.
                    return base.IsVisit(45, pp.BillNumberId, "Bill_SaleIndex"
                        , LimitSetting.LIMIT_SALE_BACK_BILL
                        , LimitSetting.LIMIT_SALE_BACK_LOAD
                        , LimitSetting.LIMIT_SALE_BACK_VIEW
                        , true);
                case SaleBackBillPagePowerItem.SaveDraft:
                    // An existing bill (id above 0, e.g. 17) needs modify permission; a new bill
                    // (id 0) needs the bill permission.
                    if (base.getBillNumberID(data) > 0)
                    { return LimitSetting.LIMIT_SALE_BACK_MODIFY; }
                    return LimitSetting.LIMIT_SALE_BACK_BILL;
                case SaleBackBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SALE_BACK_MODIFY;
                case SaleBackBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SALE_BACK_PASS;
                case SaleBackBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SALE_BACK_LOAD;
                case SaleBackBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SALE_BACK_DELETE;
                case SaleBackBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SALE_BACK_PRINT;
                case SaleBackBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SALE_BACK_EXPORT;
            }

            // Any action not handled by the switch is allowed.
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Each key is paired with the current value of its flag, so the list reflects
            // LimitSetting at the time DataBind is called.
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SALE_BACK_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SALE_BACK_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SALE_BACK_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SALE_BACK_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SALE_BACK_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SALE_BACK_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SALE_BACK_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SALE_BACK_DELETE);
            return list;
        }
    }
}
