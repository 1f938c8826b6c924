/*
 * Checks permissions for the expense bill page. DataBind exposes eight expense limit settings to
 * the page under LimitSetting_ keys. Invoke answers for one power item at a time, mapping most
 * items straight to one setting, with special handling for first entry, page visits and saving a
 * draft.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseBill {

  public class ExpenseBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings {

    public BinderLimitList DataBind(IPageController controller) {
      var list = new BinderLimitList();
      list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_EXPENSE_BILL);
      list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_EXPENSE_PASS);
      list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_EXPENSE_LOAD);
      list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_EXPENSE_PRINT);
      list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_EXPENSE_EXPORT);
      list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_EXPENSE_MODIFY);
      list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_EXPENSE_VIEW);
      list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_EXPENSE_DELETE);
      return list;
    }

    public bool Invoke(ILimitData data) {

      // PageParams must be an ExpenseBillPageParams; otherwise the cast gives null and the Ini
      // check throws.
      var pageParams = data.PageParams as ExpenseBillPageParams;
      //首次进入系统：没有额外查询逻辑
      if (pageParams.Ini == 1) {
        return LimitSetting.LIMIT_INI_BILL_SEARCH;
      }

      var type = (ExpenseBillPagePowerItem)data.LimitEnum;
      if (type == ExpenseBillPagePowerItem.SeePage) {
        //另外验证业务是否存在权限
        return IsVisit(36, pageParams.BillNumberId, "Bill_FundIndex",
            LimitSetting.LIMIT_EXPENSE_BILL, LimitSetting.LIMIT_EXPENSE_LOAD, LimitSetting.LIMIT_EXPENSE_VIEW);
      }

      if (type == ExpenseBillPagePowerItem.SaveDraft) {
        // A positive id from getBillNumberID needs the modify right, and 0 or a negative id needs
        // the new-bill right. For example, an id of 0 returns LIMIT_EXPENSE_BILL.
        return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_EXPENSE_MODIFY : LimitSetting.LIMIT_EXPENSE_BILL;
      }

      if (type == ExpenseBillPagePowerItem.Modify) {
        return LimitSetting.LIMIT_EXPENSE_MODIFY;
      }

      if (type == ExpenseBillPagePowerItem.Pass) {
        return LimitSetting.LIMIT_EXPENSE_PASS;
      }

      if (type == ExpenseBillPagePowerItem.Load) {
        return LimitSetting.LIMIT_EXPENSE_LOAD;
      }

      if (type == ExpenseBillPagePowerItem.Delete) {
        return LimitSetting.LIMIT_EXPENSE_DELETE;
      }

      if (type == ExpenseBillPagePowerItem.Print) {
        return LimitSetting.LIMIT_EXPENSE_PRINT;
      }

      if (type == ExpenseBillPagePowerItem.Export) {
        return LimitSetting.LIMIT_EXPENSE_EXPORT;
      }

      // Any power item not listed above is allowed.
      return true;

    }
  }
}
