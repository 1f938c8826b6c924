/*
 * Decides the transfer bill page permissions named by MoneyChangeBill's authority attributes.
 * Invoke casts the limit enum to MoneyChangeBillPagePowerItem and returns the matching TRANSFER
 * flag from LimitSetting, one flag per item from SeePage through Export.
 */
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos;
using TelriDor.Web.CoreModules.UI.Expense.MoneyChangeBill;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.UI;

namespace TelriDor.Web.CoreModules.UI.Expense.MoneyChangeBill
{
    public class MoneyChangeBillLimitValidator : ILimitValidator, ITransientDependency
    {
        /// <summary>
        /// The checks are exact equality tests in order, so each item matches at most one line; an
        /// item with no mapping falls through to true and is allowed.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            MoneyChangeBillPagePowerItem limitItem = (MoneyChangeBillPagePowerItem)data.LimitEnum;
            {
                if (limitItem == MoneyChangeBillPagePowerItem.SeePage) { return LimitSetting.LIMIT_TRANSFER_VIEW; }
                if (limitItem == MoneyChangeBillPagePowerItem.SaveDraft) { return LimitSetting.LIMIT_TRANSFER_BILL; }
                if (limitItem == MoneyChangeBillPagePowerItem.Modify) { return LimitSetting.LIMIT_TRANSFER_MODIFY; }
                if (limitItem == MoneyChangeBillPagePowerItem.Pass) { return LimitSetting.LIMIT_TRANSFER_PASS; }
                if (limitItem == MoneyChangeBillPagePowerItem.Load) { return LimitSetting.LIMIT_TRANSFER_LOAD; }
                if (limitItem == MoneyChangeBillPagePowerItem.Delete) { return LimitSetting.LIMIT_TRANSFER_DELETE; }
                if (limitItem == MoneyChangeBillPagePowerItem.Print) { return LimitSetting.LIMIT_TRANSFER_PRINT; }
                if (limitItem == MoneyChangeBillPagePowerItem.Export) { return LimitSetting.LIMIT_TRANSFER_EXPORT; }
            }
            return true;
        }
    }

}
