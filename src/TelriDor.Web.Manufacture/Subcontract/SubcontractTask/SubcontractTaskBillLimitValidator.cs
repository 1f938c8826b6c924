/*
 * Decides which actions a user may take on the subcontract process task bill page. Invoke returns
 * the initial-bill search limit when the page is in Ini mode. Otherwise it picks one LimitSetting
 * flag per power item, with the inherited IsVisit check deciding whether the page may be seen.
 * DataBind publishes seven of those flags for page script.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractTask
{
    /// <summary>
    ///委外工序任务单权限验证器
    ///</summary>
    public class SubcontractTaskBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // PageParams must be a SubcontractTaskBillPageParams here, because the result is read
            // without a null test on the next line.
            var param = data.PageParams as SubcontractTaskBillPageParams;
            if (param.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            switch ((SubcontractTaskBillPagePowerItem)data.LimitEnum)
            {
                case SubcontractTaskBillPagePowerItem.SeePage:
                    // Passes false in the two positions where the fee-sharing validator passes its
                    // load limit and true, and names the Bill_SubcontractOrderIndex page.
                    return IsVisit((int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE, param.BillNumberId, "Bill_SubcontractOrderIndex",
                        LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL, false, LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_VIEW, false);
                case SubcontractTaskBillPagePowerItem.SaveDraft:
                    // An existing bill (id above 0) needs the modify limit for a draft save; a new
                    // one needs the basic bill limit.
                    if (getBillNumberID(data) > 0)
                    {
                        return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_MODIFY;
                    }
                    return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL;
                case SubcontractTaskBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_MODIFY;
                case SubcontractTaskBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_LOAD;
                case SubcontractTaskBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_DELETE;
                case SubcontractTaskBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_PRINT;
                case SubcontractTaskBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_EXPORT;
                // Import has its own limit here; there is no Pass case, so any item not listed
                // falls to the default and is allowed.
                case SubcontractTaskBillPagePowerItem.Import:
                    return LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_IMPORT;
                default:
                    return true;
            }
        }
        public BinderLimitList DataBind(IPageController controller)
        {
            // Seven flags are bound, and there is no PASS key in this list.
            var list = new TelriDor.Web.Core.Pages.BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL_DELETE);
            return list;
        }
    }
}
