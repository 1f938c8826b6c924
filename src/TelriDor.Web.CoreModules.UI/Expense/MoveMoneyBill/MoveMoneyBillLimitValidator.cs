/*
 * Maps each transfer-bill page action to a permission flag. Invoke casts the request's limit enum
 * to a page power item and returns the matching LimitSetting value. The page-view case is passed
 * to the inherited IsVisit check along with the bill type, bill id and several flags. DataBind
 * exposes the create permission to the page under a fixed key.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.MoveMoneyBill
{
    /// <summary>
    /// 转款单权限验证
    /// </summary>
    public class MoveMoneyBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {

        /// <summary>
        /// Gives the page a list holding only the create-bill flag, under key "LimitSetting_BILL".
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_TRANSFER_BILL);
            return result;
        }

        /// <summary>
        /// 执行权限检查
        /// </summary>
        /// <param name="data">权限信息</param>
        /// <returns>结果</returns>
        public bool Invoke(ILimitData data)
        {
            // The cast assumes LimitEnum holds a MoveMoneyBillPagePowerItem value.
            var item = (MoveMoneyBillPagePowerItem)data.LimitEnum;
            // The as-cast yields null if PageParams is another type, and only the SeePage branch
            // reads it.
            var pageParams = data.PageParams as MoveMoneyBillPageParams;

            if (item == MoveMoneyBillPagePowerItem.SeePage)
            {
                // Viewing is checked by the inherited IsVisit, given the bill type, bill id,
                // "Bill_FundIndex", the create, load and view flags, and true.
                return IsVisit((int)BillType.MONEY_CHANGE_VCHTYPE, pageParams.BillNumberId, "Bill_FundIndex",
                    LimitSetting.LIMIT_TRANSFER_BILL, LimitSetting.LIMIT_TRANSFER_LOAD, LimitSetting.LIMIT_TRANSFER_VIEW, true);
            }
            else if (item == MoveMoneyBillPagePowerItem.SaveDraft)
            {
                // A bill number id above zero means an existing bill, so saving a draft needs the
                // modify flag; zero or less means a new bill, which needs the create flag.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_TRANSFER_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_TRANSFER_BILL;
                }
            }
            else if (item == MoveMoneyBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_TRANSFER_MODIFY;
            }
            else if (item == MoveMoneyBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_TRANSFER_PASS;
            }
            else if (item == MoveMoneyBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_TRANSFER_LOAD;
            }
            else if (item == MoveMoneyBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_TRANSFER_DELETE;
            }
            else if (item == MoveMoneyBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_TRANSFER_PRINT;
            }
            else if (item == MoveMoneyBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_TRANSFER_EXPORT;
            }
            // Any item not matched above is allowed.
            return true;
        }

    }
}
