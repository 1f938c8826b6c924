/*
 * Decides the rights for the cash expense bill page: Invoke maps each CashExpenseBillPagePowerItem
 * to one of the operator's LIMIT_CASH_EXPENSE settings, and DataBind exposes the bill-entry right
 * to the page under the key LimitSetting_BILL.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.CashExpenseBill
{
    public class CashExpenseBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BinderLimitList DataBind(IPageController controller)
        {
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_CASH_EXPENSE_BILL);
            return list;
        }

        public bool Invoke(ILimitData data)
        {
            var option = (CashExpenseBillPagePowerItem)data.LimitEnum;
            var pageParams = data.PageParams as CashExpenseBillPageParams;
            if (option == CashExpenseBillPagePowerItem.SeePage)
            {
                // Opening the page goes through IsVisit with the bill id from the page parameters,
                // the Bill_FeeIndex table and the entry, load and view rights.
                return this.IsVisit((int)BillType.EXPENSE_CASH_VCHTYPE, pageParams.BillNumberId, "Bill_FeeIndex", LimitSetting.LIMIT_CASH_EXPENSE_BILL, LimitSetting.LIMIT_CASH_EXPENSE_LOAD, LimitSetting.LIMIT_CASH_EXPENSE_VIEW);
            }
            else if (option == CashExpenseBillPagePowerItem.SaveDraft)
            {
                // Saving a bill that already has an id needs the modify right; a new bill with id
                // 0 needs the entry right.
                if (this.getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_CASH_EXPENSE_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_CASH_EXPENSE_BILL;
                }
            }
            else if (option == CashExpenseBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_CASH_EXPENSE_MODIFY;
            }
            else if (option == CashExpenseBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_CASH_EXPENSE_PASS;
            }
            else if (option == CashExpenseBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_CASH_EXPENSE_LOAD;
            }
            else if (option == CashExpenseBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_CASH_EXPENSE_DELETE;
            }
            else if (option == CashExpenseBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_CASH_EXPENSE_PRINT;
            }
            else if (option == CashExpenseBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_CASH_EXPENSE_EXPORT;
            }
            // Items without a branch here, such as any option added later, fall through to true
            // and are always allowed.
            return true;
        }
    }
}
