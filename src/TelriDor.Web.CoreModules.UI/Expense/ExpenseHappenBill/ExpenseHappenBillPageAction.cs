/*
 * Builds the page's permission list: one LogicItemAction named "save". It holds only when the Save
 * power item is granted and either the expense-happen bill limit or the modify limit is on. For
 * example, Save granted with the bill limit off and the modify limit on gives true.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseHappenBill
{
    public class ExpenseHappenBillPageAction : BasePageLimitAction<ExpenseHappenBillPagePowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var pageValue = new List<LimitItem>
            {
                new LogicItemAction(() => this[ExpenseHappenBillPagePowerItem.Save] && (   //判断保存时是否有保存权限
                                                      LimitSetting.LIMIT_EXPENSE_HAPPEN_BILL 
                                                   || LimitSetting.LIMIT_EXPENSE_HAPPEN_MODIFY))
                {
                    ParamName = "save"
                }
            };
            return pageValue;
        }
    }
}
