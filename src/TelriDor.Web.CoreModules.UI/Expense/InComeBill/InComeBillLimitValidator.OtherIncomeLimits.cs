/*
 * Decides income-bill permissions. DataBind publishes the eight LIMIT_OTHER_INCOME settings to the
 * page under fixed LimitSetting_ keys. Invoke answers one permission check for a single power item
 * from the limit data and the page parameters.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Expense.InComeBill
{
    public class InComeBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// Each key carries the value of its matching setting when binding runs. For example,
        /// LimitSetting_PASS carries LIMIT_OTHER_INCOME_PASS.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var ret = new BinderLimitList();

            ret.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_OTHER_INCOME_BILL);
            ret.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_OTHER_INCOME_PASS);
            ret.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_OTHER_INCOME_LOAD);
            ret.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_OTHER_INCOME_PRINT);
            ret.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_OTHER_INCOME_EXPORT);
            ret.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_OTHER_INCOME_MODIFY);
            ret.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_OTHER_INCOME_VIEW);
            ret.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_OTHER_INCOME_DELETE);

            return ret;
        }

        /// <summary>
        /// Checks run in order and the first match returns, so the Ini check comes before every
        /// power item.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // The cast yields null when PageParams is missing or of another type, so Ini and
            // BillNumberId are only read when parameters are present.
            var pageParams = data.PageParams as InComeBillPageParams;

            //判断是否来自结存查询
            if (pageParams != null && pageParams.Ini == 1)
            {
                // When Ini is 1, the answer for every power item, including Delete and Print, is
                // the initial-bill search limit.
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            var limitItem = (InComeBillPagePowerItem)data.LimitEnum;
            if (limitItem == InComeBillPagePowerItem.SeePage)
            {
                // Page access is passed to the base IsVisit check with the bill, load and view
                // limits. Without usable page parameters, the bill number id passed is 0.
                return base.IsVisit(93, pageParams?.BillNumberId ?? 0, "Bill_FundIndex",
                    LimitSetting.LIMIT_OTHER_INCOME_BILL,
                    LimitSetting.LIMIT_OTHER_INCOME_LOAD,
                    LimitSetting.LIMIT_OTHER_INCOME_VIEW, true);
            }
            else if (limitItem == InComeBillPagePowerItem.SaveDraft)
            {
                // An id above 0 uses the modify limit, while 0 or below uses the new-bill limit.
                // So a first draft save needs LIMIT_OTHER_INCOME_BILL.
                if (getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_OTHER_INCOME_MODIFY;
                else
                    return LimitSetting.LIMIT_OTHER_INCOME_BILL;
            }
            else if (limitItem == InComeBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_OTHER_INCOME_MODIFY;
            }
            else if (limitItem == InComeBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_OTHER_INCOME_PASS;
            }
            else if (limitItem == InComeBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_OTHER_INCOME_LOAD;
            }
            else if (limitItem == InComeBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_OTHER_INCOME_DELETE;
            }
            else if (limitItem == InComeBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_OTHER_INCOME_PRINT;
            }
            else if (limitItem == InComeBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_OTHER_INCOME_EXPORT;
            }

            // Any power item not matched above is allowed.
            return true;
        }
    }
}
