/*
 * Decides whether the current operator may perform an action on the self-made material bill page,
 * and hands the page the permission flags it binds. Invoke first gives initial-balance pages one
 * fixed answer, then maps the requested action to a single LimitSetting flag; viewing the page is
 * the only action that goes through the inherited IsVisit check. DataBind exposes the same bill
 * flags under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeMaterial
{
    public class SelfMadeMaterialBillLimitValidator:ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        /// <summary>
        /// Returns true when the action is allowed. A page with Ini == 1 always gets the search
        /// permission, whatever action is asked for.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            var param = data.PageParams as SelfMadeMaterialBillPageParams;
            if (param.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            // LimitEnum carries the requested action, and the cast expects a
            // SelfMadeMaterialBillPagePowerItem value.
            var itemEnum = (SelfMadeMaterialBillPagePowerItem)data.LimitEnum;
            switch (itemEnum)
            {
                case SelfMadeMaterialBillPagePowerItem.SeePage:
                    // Viewing is decided by the inherited IsVisit from this bill type, the bill
                    // id, a page key and the bill, load and view settings, rather than by one
                    // flag.
                    return IsVisit((int)BillType.SELFMADE_MATERIALBILL_VCHTYPE, param.BillNumberId, "Bill_SelfMadeIndex", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL, LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_LOAD, LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_VIEW, true);
                case SelfMadeMaterialBillPagePowerItem.SaveDraft:
                    // A draft save on a bill that already has an id, such as 12, is an edit and
                    // needs the modify permission. With id 0 it creates a bill and needs the base
                    // bill permission.
                    if (getBillNumberID(data) > 0)
                    {
                        return LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_MODIFY;
                    }
                    return LimitSetting.LIMIT_SELFMADEMATERIAL_BILL;
                case SelfMadeMaterialBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_MODIFY;
                case SelfMadeMaterialBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SELFMADEMATERIAL_SALE_PASS;
                case SelfMadeMaterialBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_LOAD;
                case SelfMadeMaterialBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_DELETE;
                case SelfMadeMaterialBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_PRINT;
                case SelfMadeMaterialBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_EXPORT;
                // Any action not listed is always allowed here.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Publishes eight flags under fixed keys. LIMIT_INI_BILL_SEARCH, which Invoke uses, is not
        /// among them.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL);
            result.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SELFMADEMATERIAL_SALE_PASS);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEMATERIAL_BILL_DELETE);
            return result;
        }
    }
}
