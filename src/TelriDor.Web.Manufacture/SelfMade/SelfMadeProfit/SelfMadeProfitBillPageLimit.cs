/*
 * Answers permission checks for the self-made profit bill page and exposes its permission flags
 * for binding. Invoke casts the requested limit item and maps it to one LimitSetting flag. Viewing
 * the page goes through the inherited IsVisit check, and saving a draft depends on whether the
 * bill already has an id. DataBind packs six of the same flags, under fixed names, into a
 * BinderLimitList for the page controller.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using System.Web;
using TelriDor.Web.Config;
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeProfit
{
    public class SelfMadeProfitBillPageLimit : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// Any limit item not matched below returns true, so only the six listed items are gated.
        /// Only the SeePage branch reads PageParams as SelfMadeProfitPageParams.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            var param = data.PageParams as SelfMadeProfitPageParams;
            var limitItem = (SelfMadeProfitBillPagePowerItem)data.LimitEnum;
            if (limitItem==SelfMadeProfitBillPagePowerItem.SeePage)
                return IsVisit(713, param.BillNumberId, "Bill_SelfMadeProfitIndex", LimitSetting.LIMIT_SELFMADEPROFIT_BILL, false, LimitSetting.LIMIT_SELFMADEPROFIT_VIEW, false);
            else if (limitItem == SelfMadeProfitBillPagePowerItem.SaveDraft)
            {
                // A bill id above zero means an existing bill is being saved, which needs modify
                // permission. Zero or less means a new bill, which needs the bill-entry
                // permission.
                if (this.getBillNumberID(data) > 0)
                    return LimitSetting.LIMIT_SELFMADEPROFIT_MODIFY;
                else
                    return LimitSetting.LIMIT_SELFMADEPROFIT_BILL;
            }
            else if (limitItem == SelfMadeProfitBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_SELFMADEPROFIT_MODIFY;
            else if (limitItem == SelfMadeProfitBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_SELFMADEPROFIT_DELETE;
            else if (limitItem == SelfMadeProfitBillPagePowerItem.Print)
                return LimitSetting.LIMIT_SELFMADEPROFIT_PRINT;
            else if (limitItem == SelfMadeProfitBillPagePowerItem.Export)
                return LimitSetting.LIMIT_SELFMADEPROFIT_EXPORT;
            else
                return true;
        }

        /// <summary>
        /// The string keys are the names the page binds to, and each one carries the value of its
        /// flag at the time DataBind runs.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var binderLimitList = new BinderLimitList();
            binderLimitList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEPROFIT_BILL);
            binderLimitList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADEPROFIT_PRINT);
            binderLimitList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADEPROFIT_EXPORT);
            binderLimitList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEPROFIT_MODIFY);
            binderLimitList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEPROFIT_VIEW);
            binderLimitList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEPROFIT_DELETE);
            return binderLimitList;
        }
    }
}
