/*
 * Defines the params for self-made hand-over bill pages and the validator that maps each page
 * action to a permission flag. Invoke reads the params and the requested action, returning early
 * when Ini is 1 and otherwise picking the matching LimitSetting flag in a fixed order of checks.
 * DataBind exposes the same permission flags to the page under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeHandOver {
    /// <summary>
    /// Adds the hand-over type, detail ids and the dispatch flag to the shared bill page params.
    /// </summary>
    public class SelfMadeHandOverBillPageParams : BillPageBaseParams
    {
        public bool IsSelfMadeDispatchGenBill { get; set; }


        /// <summary>
        /// 自制业务下达单类型 1:直接调拨 2:排产后调拨
        /// </summary>
        public int HandOverType { get; set; }


        /// <summary>
        /// 自制业务下达单明细IDs
        /// </summary>
        public string DetailIDs { get; set; }
    }

    public class SelfMadeHandOverBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency {
        public bool Invoke( ILimitData data ) {
            // Requires PageParams to be SelfMadeHandOverBillPageParams; with the as-cast, any
            // other type leaves model null and the next line throws.
            SelfMadeHandOverBillPageParams model = data.PageParams as SelfMadeHandOverBillPageParams;
            // When Ini is 1, the initial-bill search flag decides the result whatever the
            // requested action.
            if ( model.Ini == 1 ) {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            // The action arrives as the generic LimitEnum and is cast here; the checks below
            // return on the first match.
            SelfMadeHandOverBillPagePowerItem item = ( SelfMadeHandOverBillPagePowerItem )data.LimitEnum;
            if ( item == SelfMadeHandOverBillPagePowerItem.SeePage ) {
                // Viewing is decided by the base IsVisit using the bill type, the bill number id,
                // the page name and the bill and view flags.
                return base.IsVisit((int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, model.BillNumberId, "Bill_SelfMadeHandOverIndex", LimitSetting.LIMIT_SELFMADEHANDOVER_BILL, false, LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_VIEW, false);
            }
            if ( item == SelfMadeHandOverBillPagePowerItem.SaveDraft ) {
                // A bill number id above 0 is treated as an existing bill and needs the modify
                // flag: for id 15 the result is the modify flag, while for 0 it is the base bill
                // flag.
                if ( base.getBillNumberID( data ) > 0 ) {
                    return LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_MODIFY;
                }
                return LimitSetting.LIMIT_SELFMADEHANDOVER_BILL;
            }
            if ( item == SelfMadeHandOverBillPagePowerItem.Modify ) {
                return LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_MODIFY;
            }
            if ( item == SelfMadeHandOverBillPagePowerItem.Delete ) {
                return LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_DELETE;
            }
            if ( item == SelfMadeHandOverBillPagePowerItem.Print ) {
                return LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_PRINT;
            }
            if ( item == SelfMadeHandOverBillPagePowerItem.Export ) {
                return LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_EXPORT;
            }
            // Any action not matched above is allowed.
            return true;
        }

        /// <summary>
        /// Builds the flag list that page script reads by key, one entry per permission checked in
        /// Invoke.
        /// </summary>
        public BinderLimitList DataBind( IPageController controller ) {
            BinderLimitList list = new BinderLimitList();
            list.AddItems( "LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEHANDOVER_BILL );
            list.AddItems( "LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_PRINT );
            list.AddItems( "LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_EXPORT );
            list.AddItems( "LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_MODIFY );
            list.AddItems( "LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_VIEW );
            list.AddItems( "LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEHANDOVER_BILL_DELETE );
            return list;
        }
    }
}
