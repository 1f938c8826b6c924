/*
 * Domain contract for expense bills with Save, Pass and LoadBill, and the same AllModifySave and
 * parameterless AllModifyPass pair as the cash expense service. SaveAndPass, CustomColumnsSave and
 * ImportBill each take a caller-supplied IDbContext.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Import.Model.WholeInfo;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    public interface IExpenseBillDomainService
    {
        BillHandleResult Save(ExpenseBillEntity entity);

        BillHandleResult Pass(ExpenseBillEntity entity);

        ExpenseBillOutputEntity LoadBill(long billNumberID);

        BillHandleResult SaveAndPass(IDbContext dbContext, ExpenseBillEntity entity);

        void CustomColumnsSave(IDbContext dbContext, ExpenseBillEntity entity);

        /// <summary>
        /// Imports from a WholeIndexModelExpense rather than an ExpenseBillEntity and returns a
        /// ResultInfo.
        /// </summary>
        ResultInfo ImportBill(IDbContext dbContext, WholeIndexModelExpense entity);

        BillHandleResult AllModifySave(ExpenseBillEntity entity, IDbContext db);
        BillHandleResult AllModifyPass();
    }
}
