/*
 * Answers permission checks for the other-outbound bill page and binds its permission flags to the
 * page. Invoke casts the requested action to OtherOutBillPagePowerItem and, in most cases, returns
 * the matching LimitSetting flag directly. Load instead goes through the inherited IsVisit check
 * with the bill number taken from the page parameters. DataBind hands the page every flag under a
 * fixed key, whatever action is requested.
 */
using System;
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Stocks.OtherOutBill
{
    public class OtherOutBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public OtherOutBillLimitValidator()
        {
        }

        /// <summary>
        /// Each branch re-casts data.LimitEnum and returns on the first match, so any action not
        /// matched below is allowed by the final return true.
        /// </summary>
        public Boolean Invoke(ILimitData data)
        {

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.Load)
            {
                // The cast uses as, so parameters of another type give null and the next line
                // throws a NullReferenceException when reading BillNumberId.
                var pars = data.PageParams as OtherOutBillPageParams;
                return IsVisit((int)TelriDor.Web.Models.BillType.OTHEROUTBILL_VCHTYPE, pars.BillNumberId, "Bill_StockIndex", LimitSetting.LIMIT_OTHEROUT_BILL, LimitSetting.LIMIT_OTHEROUT_LOAD, LimitSetting.LIMIT_OTHEROUT_VIEW, true);
            }

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.SaveDraft)
            {
                // A positive id marks a bill that already exists, so saving it is checked against
                // the modify flag. For example, id 15 checks MODIFY, while id 0 or less is a new
                // bill and checks BILL.
                var id = getBillNumberID(data);
                if (id > 0)
                {
                    return LimitSetting.LIMIT_OTHEROUT_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_OTHEROUT_BILL;
                }
            }

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_OTHEROUT_MODIFY;
            }

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_OTHEROUT_PASS;
            }

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_OTHEROUT_LOAD;
            }

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_OTHEROUT_DELETE;
            }

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_OTHEROUT_PRINT;
            }

            if ((OtherOutBillPagePowerItem)data.LimitEnum == OtherOutBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_OTHEROUT_EXPORT;
            }

            return true;

        }

        /// <summary>
        /// The controller argument is not read, so every page receives the same eight flags.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList binderList = new BinderLimitList();
            binderList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_OTHEROUT_BILL);
            binderList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_OTHEROUT_PASS);
            binderList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_OTHEROUT_LOAD);
            binderList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_OTHEROUT_PRINT);
            binderList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_OTHEROUT_EXPORT);
            binderList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_OTHEROUT_MODIFY);
            binderList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_OTHEROUT_VIEW);
            binderList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_OTHEROUT_DELETE);

            return binderList;
        }
    }
}
