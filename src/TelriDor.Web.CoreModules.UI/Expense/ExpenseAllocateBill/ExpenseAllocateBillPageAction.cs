/*
 * Defines the permission items for the expense allocation bill page, which names this class as its
 * page action type. There is only one item, named "save". It is granted when the page's Save power
 * holds and either the allocation bill setting or the allocation modify setting is on.
 */
using System.Collections.Generic;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseAllocateBill {

  /// <summary>
  /// 费用分摊单权限设置
  /// </summary>
  public class ExpenseAllocateBillPageAction : BasePageLimitAction<ExpenseAllocateBillPagePowerItem> {

    public override List<LimitItem> GetLimitItem() {
      var list = new List<LimitItem>();
      // The lambda is evaluated when the check runs, so it reads the limit settings at that
      // moment.
      list.Add(new LogicItemAction(
          new HasItemPower(() => { return this[ExpenseAllocateBillPagePowerItem.Save] && (LimitSetting.LIMIT_EXPENSE_ALLOCATE_BILL || LimitSetting.LIMIT_EXPENSE_ALLOCATE_MODIFY); })) { ParamName = "save" });
      return list;
    }
  }

}
