/*
 * Decides the gathering bill page's permissions. DataBind hands the page eight limit settings
 * under fixed names. Invoke answers one power item at a time: viewing the page goes through
 * IsVisit, and every other known item maps to one limit setting. For saving, the limit is chosen
 * by whether the bill already exists.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.UI.Arap.GatheringBill;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Arap.GatheringBill
{
    /// <summary>
    /// 权限验证
    /// </summary>
    public class GatheringBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BinderLimitList DataBind(IPageController controller)
        {
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_GATHERING_BILL);
            result.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_GATHERING_PASS);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_GATHERING_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_GATHERING_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_GATHERING_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_GATHERING_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_GATHERING_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_GATHERING_DELETE);
            return result;
        }

        public bool Invoke(ILimitData data)
        {
            // The as cast gives null when the params are another type; context is used only in the
            // SeePage case.
            var context = data.PageParams as GatheringBillPageParams;
            var limitEnum = (GatheringBillPagePowerItem)data.LimitEnum;

            switch (limitEnum)
            {
                case GatheringBillPagePowerItem.SeePage:
                    // Page access is judged by IsVisit from this bill type, the requested bill id,
                    // the page key and the create, load and view limits.
                    return IsVisit((int)BillType.GATHERING_VCHTYPE, context.BillNumberId, "Bill_ARAPIndex", LimitSetting.LIMIT_GATHERING_BILL, LimitSetting.LIMIT_GATHERING_LOAD, LimitSetting.LIMIT_GATHERING_VIEW, true);

                case GatheringBillPagePowerItem.SaveDraft:
                    // A positive bill id means an existing bill, so saving needs the modify limit;
                    // id 0 is a new bill and needs the create limit.
                    if (this.getBillNumberID(data) > 0)
                    {
                        return LimitSetting.LIMIT_GATHERING_MODIFY;
                    }
                    else
                    {
                        return LimitSetting.LIMIT_GATHERING_BILL;
                    }

                case GatheringBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_GATHERING_MODIFY;

                case GatheringBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_GATHERING_PASS;

                case GatheringBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_GATHERING_LOAD;

                case GatheringBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_GATHERING_DELETE;

                case GatheringBillPagePowerItem.Print: return LimitSetting.LIMIT_GATHERING_PRINT;
                case GatheringBillPagePowerItem.Export: return LimitSetting.LIMIT_GATHERING_EXPORT;
            }
            // Power items not listed in the switch are always allowed.
            return true;
        }

    }
}
