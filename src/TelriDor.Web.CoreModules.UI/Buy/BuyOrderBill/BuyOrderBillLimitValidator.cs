/*
 * Decides whether the current user may perform each purchase-order page action, and hands the same
 * permission flags to the page for binding. Invoke maps the requested action to one LimitSetting
 * flag. Saving a draft picks its flag by whether the bill already has a number ID. DataBind
 * packages the flags under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyOrderBill
{
    /// <summary>
    /// 采购订单的权限验证
    /// </summary>
    public class BuyOrderBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyOrderBillLimitValidator()
        {
            
        }		

        /// <summary>
        /// Any action the switch does not list falls through and returns true, so only the listed
        /// actions are restricted.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // Only the SeePage case reads pp, and it expects PageParams to be a
            // BuyOrderPageParams; any other type leaves pp null.
            var pp = data.PageParams as BuyOrderPageParams;
            var item = (BuyOrderBillPagePowerItem) data.LimitEnum;
            switch (item)
            {
                case BuyOrderBillPagePowerItem.SeePage:
                    // Viewing is decided by the inherited IsVisit, given the purchase-order bill
                    // type, this bill's number ID, the page key and the bill and view permission
                    // settings.
                    return IsVisit((int)BillType.BUYORDER_VCHTYPE, pp.BillNumberId, "Bill_OrderIndex", LimitSetting.LIMIT_BUY_ORDER_BILL, false, LimitSetting.LIMIT_BUY_ORDER_VIEW, false);
                case BuyOrderBillPagePowerItem.SaveDraft:
 
                    // Zero or a negative ID counts as a new bill, so an ID of 0 checks
                    // LIMIT_BUY_ORDER_BILL instead of the modify flag.
                    if (getBillNumberID(data) > 0)//待修改的草稿
                    {
                        return LimitSetting.LIMIT_BUY_ORDER_MODIFY;
                    }
                    else
                    {
                        return LimitSetting.LIMIT_BUY_ORDER_BILL;//新保存的单据
                    }
                case BuyOrderBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_BUY_ORDER_MODIFY;
                case BuyOrderBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_BUY_ORDER_DELETE;
                case BuyOrderBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_BUY_ORDER_PRINT;
                case BuyOrderBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_BUY_ORDER_EXPORT;
                case BuyOrderBillPagePowerItem.Stop:
                    return LimitSetting.LIMIT_BUY_ORDER_STOP;
            }
            return true;
        }

        //传业务权限传过来的权限editpower
        public BinderLimitList DataBind(IPageController controller)
        {
            // The page looks up each flag by these fixed key strings, and every value is read from
            // LimitSetting when this method is called.
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_ORDER_BILL);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_ORDER_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_ORDER_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_ORDER_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_ORDER_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_ORDER_DELETE);
            return result;
        }
    } 
}
