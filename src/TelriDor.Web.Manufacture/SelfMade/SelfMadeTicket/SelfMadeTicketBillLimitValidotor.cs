/*
 * Decides whether the current user may carry out an action on the self-made ticket bill page, and
 * gives the page its set of permission flags. Invoke first checks the page parameters. When Ini is
 * 1, it answers from the initial bill-search setting. Otherwise it maps the requested action to
 * one Config.LimitSetting flag, and viewing is handed to the base IsVisit check. DataBind passes
 * all seven self-made ticket flags to the page under fixed keys.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTicket
{
    public class SelfMadeTicketBillLimitValidotor : ValidatorIsVisit, Galbenia.Dependency.ITransientDependency, ILimitValidator, IPageContextWithLimitSettings
    {
        public bool Invoke(ILimitData data)
        {
            // PageParams must be a SelfMadeTicketBillPageParams; with any other type the as cast
            // yields null and reading Ini throws a NullReferenceException.
            SelfMadeTicketBillPageParams pageParams = data.PageParams as SelfMadeTicketBillPageParams;
            // This check runs before the action is looked at, so while Ini is 1 every action,
            // including Delete, resolves to the bill-search setting.
            if (pageParams.Ini == 1)
            {
                return Config.LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            SelfMadeTicketBillPagePowerItem limitEnum = (SelfMadeTicketBillPagePowerItem)data.LimitEnum;

            if (limitEnum == SelfMadeTicketBillPagePowerItem.SeePage)
            {
                // Viewing is the only case decided by the base class; it receives the bill type,
                // this bill's id, the page key and both the create and view flags instead of a
                // single setting.
                return base.IsVisit((int)BillType.SELFMADE_TICKET_VCHTYPE, pageParams.BillNumberId, "Bill_SelfMadeTicketIndex", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL, true, Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_VIEW, true);
            }
            else if (limitEnum == SelfMadeTicketBillPagePowerItem.SaveDraft)
            {
                // The bill id picks the right to check: an id of 42 requires the modify flag,
                // while 0 falls through to the create flag.
                if (base.getBillNumberID(data) > 0)
                {
                    return Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_MODIFY;
                }
                else
                {
                    return Config.LimitSetting.LIMIT_SELFMADETICKET_BILL;
                }
            }
            else if (limitEnum == SelfMadeTicketBillPagePowerItem.Modify)
            {
                return Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_MODIFY;
            }
            else if (limitEnum == SelfMadeTicketBillPagePowerItem.Delete)
            {
                return Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_DELETE;
            }
            else if (limitEnum == SelfMadeTicketBillPagePowerItem.Print)
            {
                return Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_PRINT;
            }
            else if (limitEnum == SelfMadeTicketBillPagePowerItem.Export)
            {
                return Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_EXPORT;
            }

            else if (limitEnum == SelfMadeTicketBillPagePowerItem.Import)
            {
                return Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_IMPORT;
            }

            // Any action value not matched above is allowed without a check.
            return true;
        }

        public TelriDor.Web.Core.Pages.BinderLimitList DataBind(IPageController controller)
        {
            // The controller argument is not read, so every page gets the same seven keys and
            // values.
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL);
            list.AddItems("LimitSetting_PRINT", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_EXPORT);
            list.AddItems("LimitSetting_IMPORT", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_IMPORT);
            list.AddItems("LimitSetting_MODIFY", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", Config.LimitSetting.LIMIT_SELFMADETICKET_BILL_DELETE);
            return list;
        }
    }
}
