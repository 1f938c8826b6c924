/*
 * Saves the procedure-flow rows of a self-made task bill. The Procedure list of the bill entity is
 * packed into a dbo.TB_Bill_SelfMadeTaskBill_ProcedureFlow table-valued parameter. It is sent,
 * keyed by BillNumberID and BillType, to the GP_Save_SelfMadeTaskBill_ProcedureFlow stored
 * procedure. The work is done inside the caller's existing transaction, in the same way as the
 * material save.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    /// <summary>
    /// 自制任务工序流程领域服务
    /// </summary>
    internal class SelfMadeTaskProcedureFlowDomainService
    {
        /// <summary>
        /// 保存自制任务工序流程创建
        /// </summary>
        /// <param name="context">保存自制任务工序流程上下文</param>
        internal void Save(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            try
            {
                IDbContext dbContext = context.dbContext;
                Bill_SelfMadeTaskOrderIndex_Entity taskEntity = context.Entity;
                // These rows belong to the bill; the bill number and type are sent as separate
                // parameters next to the row table.
                var procedureDetails = taskEntity.Procedure;
                SqlDbParameters param = new SqlDbParameters();
                var procedureTable = dbContext.ToTbTable("TB_Bill_SelfMadeTaskBill_ProcedureFlow", procedureDetails, null);
                param.Add("@billNumberID", taskEntity.BillNumberID);
                param.Add("@billType", taskEntity.BillType);
                param.Add("@details", procedureTable, "dbo.TB_Bill_SelfMadeTaskBill_ProcedureFlow");
                // The call runs on the caller's transaction, so a failure here can roll back the
                // whole bill save.
                TelriDor.DbConnection.CustomDapperExtensions.Execute(dbContext, "GP_Save_SelfMadeTaskBill_ProcedureFlow", param, dbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                // Any SqlException becomes a BillHandleResultException that carries only its
                // message.
                throw new BillHandleResultException(e.Message);
            }
        }
    }
}
