/*
 * Decides whether the current user may perform a given action on the self-made receive bill page,
 * and gives the page the same rights under fixed names. Invoke reads the page parameters first.
 * For an opening bill it returns the opening-bill search right before it looks at the action at
 * all. Otherwise it maps the action to one LimitSetting flag. DataBind hands the page the flags
 * that Invoke checks, so shown controls can line up with allowed actions.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeReceive
{
    /// <summary>
    /// 自制品入库单权限验证器: each page action at its self-made receive right, as the subcontract receive bill's
    /// </summary>
    public class SelfMadeReceiveBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as SelfMadeReceiveBillPageParams;
            // opening bills are checked only against the opening-bill search right
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            // The numeric action code is read as this page's action enum, so any code without a
            // case below falls through to default.
            switch ((SelfMadeReceiveBillPagePowerItem)data.LimitEnum)
            {
                case SelfMadeReceiveBillPagePowerItem.SeePage:
                    // Viewing is decided by the inherited IsVisit, which gets the bill type, the
                    // bill id from the page parameters, a fixed page key, and the create, load and
                    // view rights.
                    return IsVisit((int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE, pageParams.BillNumberId, "Bill_SelfMadeIndex", LimitSetting.LIMIT_SELFMADERECEIVE_BILL, LimitSetting.LIMIT_SELFMADERECEIVE_BILL_LOAD, LimitSetting.LIMIT_SELFMADERECEIVE_BILL_VIEW);
                // For example, a bill id of 0 or -1 counts as new and needs
                // LIMIT_SELFMADERECEIVE_BILL, while 15 needs the modify right.
                case SelfMadeReceiveBillPagePowerItem.SaveDraft:
                    // a saved bill needs the modify right, a new one the create right
                    return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_SELFMADERECEIVE_BILL_MODIFY : LimitSetting.LIMIT_SELFMADERECEIVE_BILL;
                case SelfMadeReceiveBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SELFMADERECEIVE_BILL_MODIFY;
                case SelfMadeReceiveBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SELFMADERECEIVE_BILL_PASS;
                case SelfMadeReceiveBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SELFMADERECEIVE_BILL_LOAD;
                case SelfMadeReceiveBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SELFMADERECEIVE_BILL_DELETE;
                case SelfMadeReceiveBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SELFMADERECEIVE_BILL_PRINT;
                case SelfMadeReceiveBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SELFMADERECEIVE_BILL_EXPORT;
                // Actions with no case of their own are allowed without any right being checked.
                default:
                    return true;
            }
        }

        /// <summary>
        /// The names the page reads to show or hide its controls
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            // Each key is a fixed string, so renaming one leaves the page unable to find that
            // right. The values are read from LimitSetting on each call, not cached.
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADERECEIVE_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SELFMADERECEIVE_BILL_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADERECEIVE_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADERECEIVE_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADERECEIVE_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADERECEIVE_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADERECEIVE_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADERECEIVE_BILL_DELETE);
            return list;
        }
    }
}
