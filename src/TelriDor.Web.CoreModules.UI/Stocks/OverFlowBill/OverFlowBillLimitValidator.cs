/*
 * Decides whether the current user may perform each action on the overflow bill page by mapping
 * the requested action to one of the boolean LimitSetting flags. It also hands those same flags to
 * the page. Invoke answers one check per call, and DataBind returns all eight flags keyed by name.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Stocks.OverFlowBill
{
    /// <summary>
    /// 报溢单功能权限管理
    /// </summary>
    public class OverFlowBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {

        public bool Invoke(ILimitData data)
        {
            // LimitEnum must hold an OverFlowBillPagePowerItem value; an item without a case below
            // falls through to the final return.
            OverFlowBillPagePowerItem item = (OverFlowBillPagePowerItem)data.LimitEnum;
            switch (item)
            {
                case OverFlowBillPagePowerItem.SeePage:
                    {
                        // PageParams must be an OverFlowBillPageParams: the as-cast yields null
                        // for any other type, and reading BillNumberId then throws.
                        var param = data.PageParams as OverFlowBillPageParams;
                        // Viewing is decided by the inherited IsVisit from the bill type, the bill
                        // number and the BILL, LOAD and VIEW flags, not by one flag alone.
                        return IsVisit((int)TelriDor.Web.Models.BillType.GET_VCHTYPE, param.BillNumberId, "Bill_StockIndex",
                            TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_BILL, TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_LOAD, TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_VIEW);
                    }
                case OverFlowBillPagePowerItem.SaveDraft:
                    {
                        // A positive bill number means an existing bill is saved again, so the
                        // modify flag decides; otherwise it is a new bill. For example, id 15
                        // checks LIMIT_OVERFLOW_MODIFY and id 0 checks LIMIT_OVERFLOW_BILL.
                        if (getBillNumberID(data) > 0)
                            return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_MODIFY;
                        else
                            return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_BILL;
                    }
                case OverFlowBillPagePowerItem.Modify:
                    {
                        return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_MODIFY;
                    }
                case OverFlowBillPagePowerItem.Pass:
                    {
                        return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_PASS;
                    }
                case OverFlowBillPagePowerItem.Load:
                    {
                        return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_LOAD;
                    }
                case OverFlowBillPagePowerItem.Delete:
                    {
                        return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_DELETE;
                    }
                case OverFlowBillPagePowerItem.Print:
                    {
                        return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_PRINT;
                    }
                case OverFlowBillPagePowerItem.Export:
                    {
                        return TelriDor.Web.Config.LimitSetting.LIMIT_OVERFLOW_EXPORT;
                    }
            }
            // Any action without a case is allowed by default.
            return true;
        }
        public BinderLimitList DataBind(IPageController controller)
        {
            // Pairs a fixed key with each flag that Invoke checks, so the page gets the same
            // values the checks use.
            var list = new BinderLimitList();

            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_OVERFLOW_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_OVERFLOW_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_OVERFLOW_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_OVERFLOW_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_OVERFLOW_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_OVERFLOW_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_OVERFLOW_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_OVERFLOW_DELETE);
            return list;
        }

    }
}
