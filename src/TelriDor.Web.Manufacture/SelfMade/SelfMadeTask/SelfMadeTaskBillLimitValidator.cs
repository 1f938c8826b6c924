/*
 * Decides permissions for the task bill page. Invoke checks the Ini flag first, then maps the
 * requested power item to a LimitSetting flag. SeePage goes through IsVisit, and SaveDraft depends
 * on whether the bill already exists. Any item not listed falls through to true, and DataBind
 * gives the page seven flags under fixed keys.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTask
{
    public class SelfMadeTaskBillLimitValidator : ValidatorIsVisit, ILimitValidator
    {
        public Boolean Invoke(ILimitData data)
        {
            // The cast result is used directly, so Invoke expects the page parameters to be
            // SelfMadeTaskBillPageParams.
            SelfMadeTaskBillPageParams pageParams = data.PageParams as SelfMadeTaskBillPageParams;
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            SelfMadeTaskBillPagePowerItem p = (SelfMadeTaskBillPagePowerItem)data.LimitEnum;
            if (p == SelfMadeTaskBillPagePowerItem.SeePage)
            {
                // IsVisit gets this bill type, the bill number, a view name, the create flag and
                // the view flag; both bool.Parse(false.ToString()) arguments evaluate to false.
                return IsVisit((int)Models.BillType.SELFMADE_TASKBILL_VCHTYPE, pageParams.BillNumberId, "Bill_SelfMadeOrderIndex", LimitSetting.LIMIT_SELFMADETASK_BILL, bool.Parse(false.ToString()), LimitSetting.LIMIT_SELFMADETASK_BILL_VIEW, bool.Parse(false.ToString()));
            }
            else if (p == SelfMadeTaskBillPagePowerItem.SaveDraft)
            {
                // The ID here comes from the base class's getBillNumberID rather than from
                // pageParams; a positive ID needs the modify right, and anything else needs the
                // create right.
                long billNumberID = this.getBillNumberID(data);
                if (billNumberID > 0)
                {
                    return LimitSetting.LIMIT_SELFMADETASK_BILL_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_SELFMADETASK_BILL;
                }
            }
            else if (p == SelfMadeTaskBillPagePowerItem.Modify)
            {
                // The remaining items each return their own flag alone.
                return LimitSetting.LIMIT_SELFMADETASK_BILL_MODIFY;
            }
            else if (p == SelfMadeTaskBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_SELFMADETASK_BILL_LOAD;
            }
            else if (p == SelfMadeTaskBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADETASK_BILL_DELETE;
            }
            else if (p == SelfMadeTaskBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADETASK_BILL_PRINT;
            }
            else if (p == SelfMadeTaskBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADETASK_BILL_EXPORT;
            }
            else if (p == SelfMadeTaskBillPagePowerItem.Import)
            {
                return LimitSetting.LIMIT_SELFMADETASK_BILL_IMPORT;
            }

            //刷新时未捕获
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList result = new BinderLimitList();
            // Each key carries the current value of one task-bill setting, for binding to the
            // page.
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADETASK_BILL);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADETASK_BILL_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADETASK_BILL_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADETASK_BILL_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADETASK_BILL_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADETASK_BILL_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADETASK_BILL_DELETE);
            return result;
        }
    }
}
