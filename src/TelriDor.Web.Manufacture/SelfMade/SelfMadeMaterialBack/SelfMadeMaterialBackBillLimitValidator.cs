/*
 * Decides whether the current operator may perform a page action on a self-made material return
 * bill. Invoke first checks whether the page is an initial bill (Ini == 1); if so it returns the
 * initial-bill search limit, whatever the action. Otherwise it maps the requested power item to
 * one LimitSetting flag, and for SeePage it defers to IsVisit with the bill type, the bill id and
 * three related flags. DataBind exposes eight of the same flags to the page under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeMaterialBack
{
    /// <summary>
    /// 自制领料退料单 权限控制器
    /// </summary>
    public class SelfMadeMaterialBackBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // PageParams must be a SelfMadeMaterialBackBillPageParams, because the Ini check on
            // the next line dereferences the result of the cast.
            var pageparams = data.PageParams as SelfMadeMaterialBackBillPageParams;
            if (pageparams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            var item = (SelfMadeMaterialBackBillPagePowerItem)data.LimitEnum;

            if (item == SelfMadeMaterialBackBillPagePowerItem.SeePage)
            {
                // Viewing combines the create, load and view flags with the bill id and the
                // "Bill_SelfMadeIndex" source through IsVisit.
                return this.IsVisit((int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE, pageparams.BillNumberId, "Bill_SelfMadeIndex", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL, LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_LOAD, LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_VIEW);
            }
            else if (item == SelfMadeMaterialBackBillPagePowerItem.SaveDraft)
            {
                // A bill id above 0 means an existing bill, so saving it needs the modify flag; an
                // id of 0 saves a new bill and needs the create flag.
                if (this.getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_MODIFY;
                }

                return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL;
            }
            else if (item == SelfMadeMaterialBackBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_MODIFY;
            }
            else if (item == SelfMadeMaterialBackBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_PASS;
            }
            else if (item == SelfMadeMaterialBackBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_LOAD;
            }
            else if (item == SelfMadeMaterialBackBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_DELETE;
            }
            else if (item == SelfMadeMaterialBackBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_PRINT;
            }
            else if (item == SelfMadeMaterialBackBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_EXPORT;
            }

            // Any power item not listed above is allowed.
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Each key is paired with the operator's current value of the flag; the DELETE, MODIFY
            // and other keys match the actions that Invoke checks.
            var binder = new BinderLimitList();
            binder.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL);
            binder.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_PASS);
            binder.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_LOAD);
            binder.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_PRINT);
            binder.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_EXPORT);
            binder.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_MODIFY);
            binder.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_VIEW);
            binder.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEMATERIALBACK_BILL_DELETE);
            return binder;
        }

    }
}
