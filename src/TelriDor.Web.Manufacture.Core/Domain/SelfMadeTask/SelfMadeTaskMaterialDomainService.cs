/*
 * Saves a self-made task bill's material rows: the bill's Details list is turned into a
 * table-valued parameter and passed, with the bill number and bill type, to the
 * GP_Save_SelfMadeTaskBill stored procedure. The procedure runs on the transaction the caller's
 * context already holds, so it commits or rolls back together with the rest of that save.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
    internal class SelfMadeTaskMaterialDomainService
    {
        internal void Save(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {
            try
            {
                IDbContext dbContext = context.dbContext;
                Bill_SelfMadeTaskOrderIndex_Entity taskEntity = context.Entity;
                var taskMatrDetails = taskEntity.Details;
                SqlDbParameters param = new SqlDbParameters();
                var matrTable = dbContext.ToTbTable("TB_Bill_SelfMadeTaskBill", taskMatrDetails, null);
                param.Add("@billNumberID", taskEntity.BillNumberID);
                param.Add("@billType", taskEntity.BillType);
                param.Add("@details", matrTable, "dbo.TB_Bill_SelfMadeTaskBill");
                // The call passes dbContext.Transaction, so it fails unless it runs within the
                // transaction the caller opened.
                TelriDor.DbConnection.CustomDapperExtensions.Execute(dbContext, "GP_Save_SelfMadeTaskBill", param, dbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                // Only the SQL message is carried into the bill exception, so callers see the
                // database's text as the save result.
                throw new BillHandleResultException(e.Message);
            }
        }
    }
}
