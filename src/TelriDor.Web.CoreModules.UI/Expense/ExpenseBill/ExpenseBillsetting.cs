namespace TelriDor.Web.CoreModules.UI.Expense.ExpenseBill { 

}
