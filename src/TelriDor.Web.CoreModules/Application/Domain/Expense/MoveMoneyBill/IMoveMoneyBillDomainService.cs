using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill
{
    /// <summary>
    /// Save, save-and-pass and pass are separate entry points; the AllModify pair repeats save and
    /// pass for batch modification.
    /// </summary>
    public interface IMoveMoneyBillDomainService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        BillHandleResult Save(DomainEntityContext<MoveMoneyBillEntity> doMainContext);


        /// <summary>
        /// 保存立即审核
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        BillHandleResult SavePass(DomainEntityContext<MoveMoneyBillEntity> doMainContext);


        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        BillHandleResult Pass(DomainEntityContext<MoveMoneyBillEntity> doMainContext);


        /// <summary>
        /// 加载指定单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        MoveMoneyBillOutputEntity LoadBill(long billNumberID);


        /// <summary>
        /// 批量修改保存
        /// </summary>
        /// <param name="domainEntityContext"></param>
        /// <returns></returns>
        BillHandleResult AllModifySave(DomainEntityContext<MoveMoneyBillEntity> domainEntityContext);

        /// <summary>
        /// 批量修改保存并审核
        /// </summary>
        /// <param name="domainEntityContext"></param>
        /// <returns></returns>
        BillHandleResult AllModifyPass(DomainEntityContext<MoveMoneyBillEntity> domainEntityContext);
    }
}
