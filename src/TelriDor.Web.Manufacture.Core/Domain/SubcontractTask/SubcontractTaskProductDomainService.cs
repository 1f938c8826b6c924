/*
 * Saves the product rows of a subcontract task order. It converts entity.Products into a
 * table-valued parameter of type dbo.TB_Bill_SubcontractTaskBill_Product and calls
 * GP_Save_SubcontractTaskBill_Product inside the caller's transaction. Unlike the material save,
 * it also sends the header's audit flag and audit time.
 */
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using System.Data.SqlClient;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractTask
{
    /// <summary>
    /// 工序产品单
    /// </summary>
    internal class SubcontractTaskProductDomainService
    {
        internal void Save(DomainEntityContext<Bill_SubcontractTaskOrderIndex_Entity> context)
        {
            try
            {
                IDbContext db = context.dbContext;
                Bill_SubcontractTaskOrderIndex_Entity entity = context.Entity;
                List<Bill_SubcontractTaskBill_Product_Entity> products = entity.Products;
                DataTable dtTable = db.ToTbTable<Bill_SubcontractTaskBill_Product_Entity>("TB_Bill_SubcontractTaskBill_Product",
                    products, null);

                SqlDbParameters sqlParas = new SqlDbParameters();
                sqlParas.Add("@billNumberID", entity.BillNumberID);
                sqlParas.Add("@billType", entity.BillType);
                // The header's audit state goes to the procedure alongside the rows, so it must
                // already be set on the entity before Save is called.
                sqlParas.Add("@ifaudit", entity.IfAudit);
                sqlParas.Add("@audittime", entity.AuditTime);
                sqlParas.Add("@details", dtTable, "dbo.TB_Bill_SubcontractTaskBill_Product");
                db.Execute("GP_Save_SubcontractTaskBill_Product", sqlParas, db.Transaction, null, System.Data.CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // A SqlException is turned into a BillHandleResultException carrying only its
                // message, matching the material save.
                throw new TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException(ex.Message);
            }
        }
    }
}
