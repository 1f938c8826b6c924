/*
 * Saves the material detail rows of a subcontract task order. It converts entity.Details into a
 * table-valued parameter of type dbo.TB_Bill_SubcontractTaskBill and passes it, with the bill id
 * and type, to GP_Save_SubcontractTaskBill inside the caller's transaction. Only a SqlException is
 * rewrapped as a BillHandleResultException.
 */
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Data.SqlClient;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractTask
{
    /// <summary>
    /// 工序物料单
    /// </summary>
    internal class SubcontractTaskMaterialDomainService
    {
        internal SubcontractTaskMaterialDomainService() { }

        internal void Save(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            try
            {
                IDbContext db = context.dbContext;
                Bill_SubcontractTaskOrderIndex_Entity entity = context.Entity;
                List<Bill_SubcontractTaskBill_Entity> details = entity.Details;

                SqlDbParameters sqlParams = new SqlDbParameters();
                DataTable dtTable = db.ToTbTable<Bill_SubcontractTaskBill_Entity>("TB_Bill_SubcontractTaskBill", details, null);
                sqlParams.Add("@billNumberID", entity.BillNumberID);
                sqlParams.Add("@billType", entity.BillType);
                sqlParams.Add("@details", dtTable, "dbo.TB_Bill_SubcontractTaskBill");
                db.Execute("GP_Save_SubcontractTaskBill", sqlParams, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                // Only the database message is kept; the original exception is not attached, and
                // non-SQL exceptions pass through unchanged.
                throw new BillHandleResultException(ex.Message);
            }
        }
    }
}
