/*
 * Saves a task order's product lines by sending all of them, with the bill ID, type, audit flag
 * and audit time, to one stored procedure inside the caller's transaction.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Manufacture.Core.Entitys;
using System.Data;
using System.Data.SqlClient;
using JalviTec.ORM;
using TelriDor;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask
{
	internal class SelfMadeTaskProductDomainService
    {
        /// <summary>
        /// Any SqlException is rethrown as a BillHandleResultException that keeps only the SQL
        /// error message, and other exceptions pass through unchanged.
        /// </summary>
        internal void Save(DomainEntityContext<Bill_SelfMadeTaskOrderIndex_Entity> context)
        {

            try
            {
                IDbContext dbContext = context.dbContext;
                Bill_SelfMadeTaskOrderIndex_Entity entity = context.Entity;
                List<Bill_SelfMadeTaskBill_Product_Entity> details = entity.Products;
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                // The product list becomes one table-valued parameter of type
                // dbo.TB_Bill_SelfMadeTaskBill_Product.
                DataTable value = dbContext.ToTbTable("TB_Bill_SelfMadeTaskBill_Product", details, null);
                sqlDbParameters.Add("@billNumberID", entity.BillNumberID);
                sqlDbParameters.Add("@billType", entity.BillType);
                sqlDbParameters.Add("@ifaudit", entity.IfAudit);
                sqlDbParameters.Add("@audittime", entity.AuditTime);
                sqlDbParameters.Add("@details", value, "dbo.TB_Bill_SelfMadeTaskBill_Product");
                dbContext.Execute("GP_Save_SelfMadeTaskBill_Product", sqlDbParameters, dbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                throw new BillHandleResultException(ex.Message);
            }
        }
	}
}
