/*
 * Decides whether the current user may perform each action on the subcontract plan bill page by
 * mapping the requested power item to a permission flag from LimitSetting, and DataBind publishes
 * those same flags to the page. Invoke reads the page parameters and the requested action from the
 * limit data. Viewing the page is passed to the inherited IsVisit check, while every other action
 * returns a flag directly.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPlan
{
    /// <summary>
    /// 权限验证
    /// </summary>
    public class SubcontractPlanBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as SubcontractPlanBillPageParams;
            // When Ini is 1, only the bill-search permission counts, whatever action was
            // requested.
            if (pageParams.Ini == 1)
                return LimitSetting.LIMIT_INI_BILL_SEARCH;

            var powerItem = (SubcontractPlanBillPagePowerItem)data.LimitEnum;
            // Viewing goes through IsVisit with the bill type, the current bill number id, the
            // page key, and the bill and view permissions.
            if (powerItem == SubcontractPlanBillPagePowerItem.SeePage)
                return IsVisit((int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE, pageParams.BillNumberId, "Bill_SubcontractOrderIndex", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL, false, LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_VIEW, false);

            if (powerItem == SubcontractPlanBillPagePowerItem.SaveDraft)
            {
                // An id above zero means the draft already exists, so saving it is treated as a
                // modification. An id of 0 or below is a new bill and needs the base bill
                // permission.
                if (getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_MODIFY;
                return LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL;
            }
            if (powerItem == SubcontractPlanBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_MODIFY;

            if (powerItem == SubcontractPlanBillPagePowerItem.Load)
                return LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_LOAD;

            if (powerItem == SubcontractPlanBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_DELETE;

            if (powerItem == SubcontractPlanBillPagePowerItem.Print)
                return LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_PRINT;
            // Export returns the export permission, and any power item not matched above makes
            // this expression true, so that item is allowed.
            return powerItem != SubcontractPlanBillPagePowerItem.Export || LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_EXPORT;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Each key is paired with the permission flag that Invoke checks for the matching
            // action.
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTPLAN_BILL_DELETE);

            return list;
        }
    }
}
