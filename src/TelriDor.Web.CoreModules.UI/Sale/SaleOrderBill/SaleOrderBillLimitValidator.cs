/*
 * Decides whether the current user may perform each action on the sale-order bill page by mapping
 * the action value to a LimitSetting flag. Opening the page instead goes through the inherited
 * IsVisit check, using the bill id from the page parameters. Saving a draft depends on whether the
 * bill already has an id. Actions not listed are allowed. DataBind exposes the same flags under
 * fixed keys for the page's controls.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI.Sale;


namespace TelriDor.Web.CoreModules.UI.Sale.SaleOrderBill
{
    public class SaleOrderBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public SaleOrderBillLimitValidator()
        {
        }

        /// <summary>
        /// <code>SaleOrderBillPagePowerItem</code>
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
        {

            // LimitEnum is cast to this page's action enum, so callers must pass a
            // SaleOrderBillPagePowerItem value.
            SaleOrderBillPagePowerItem barItem = (SaleOrderBillPagePowerItem)data.LimitEnum;
            if (barItem == SaleOrderBillPagePowerItem.SeePage)
            {
                var param = data.PageParams as SaleOrderPageParams;
                // Page access is delegated to the inherited IsVisit, which receives the bill
                // number id together with both the order-bill and order-view flags.
                return IsVisit(300, param.BillNumberId, "Bill_OrderIndex", LimitSetting.LIMIT_SALE_ORDER_BILL, false, LimitSetting.LIMIT_SALE_ORDER_VIEW, false);
            }
            else if (barItem == SaleOrderBillPagePowerItem.SaveDraft)
            {
                // A positive id means the draft belongs to an existing bill, so the modify right
                // applies. Zero or below means a new bill, which needs the bill right.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_SALE_ORDER_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_SALE_ORDER_BILL;
                }
            }
            else if (barItem == SaleOrderBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SALE_ORDER_MODIFY;
            }
            else if (barItem == SaleOrderBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SALE_ORDER_DELETE;
            }
            else if (barItem == SaleOrderBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SALE_ORDER_PRINT;
            }
            else if (barItem == SaleOrderBillPagePowerItem.Import)
            {
                return LimitSetting.LIMIT_SALE_ORDER_IMPORT;
            }
            else if (barItem == SaleOrderBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SALE_ORDER_EXPORT;
            }
            else if (barItem == SaleOrderBillPagePowerItem.Stop)
            {
                return LimitSetting.LIMIT_SALE_ORDER_STOP;
            }
            // Any action not matched above, for example a newly added enum value, is permitted
            // without a check.
            return true;

        }
        /// <summary>
        /// 控制是否显示没用控件的esle部分
        /// </summary>
        /// <returns></returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // Each flag is published under a fixed string key. The controller argument is not
            // read.
            BinderLimitList Binderlimit = new BinderLimitList();
            Binderlimit.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SALE_ORDER_BILL);
            Binderlimit.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SALE_ORDER_PRINT);
            Binderlimit.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SALE_ORDER_EXPORT);
            Binderlimit.AddItems("LimitSetting_IMPORT", LimitSetting.LIMIT_SALE_ORDER_IMPORT);
            Binderlimit.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SALE_ORDER_MODIFY);
            Binderlimit.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SALE_ORDER_VIEW);
            Binderlimit.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SALE_ORDER_DELETE);
            return Binderlimit;
        }
    }
}
