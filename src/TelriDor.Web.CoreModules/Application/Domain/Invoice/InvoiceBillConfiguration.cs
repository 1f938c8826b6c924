/*
 * Wraps an invoice entity and turns one of its detail lists into a DataTable and a set of SQL
 * parameters, choosing the list by the make-out mode. The constructor fixes MakeOutMode once from
 * the entity. ToDataTable picks the list and table name for that mode and caches the table.
 * TableTypeName returns the same name, so ToParameters can pass the table as a typed parameter
 * whose type is that name under dbo.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Entitys.GatheringBill;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.SaleInvoiceBill.Domain;
using TelriDor.Web.Models;
using JalviTec.ORM.DapperExtensions;

namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    public class InvoiceBillConfiguration
    {
        public Invoice_MakeOutMode MakeOutMode { get; set; }

        public IDbContext IDbContext { get; set; }
        public Bill_InvoiceIndex_Entity Entity { get; set; }
        DataTable dataTable = null;

        public InvoiceBillConfiguration(IDbContext dbContext, Bill_InvoiceIndex_Entity entity)
        {
            IDbContext = dbContext;
            Entity = entity;

            // Parsing goes through the value's string, so Enum.TryParse accepts a number string
            // such as "2" as well as a member name; if parsing fails, MakeOutMode keeps its
            // default value.
            Invoice_MakeOutMode type;
            if (Enum.TryParse(entity.MakeOutMode.ToString(), out type))
            {
                MakeOutMode = type;
            }
        }

        public DataTable ToDataTable(bool refreshEntity = false)
        {
            // The cached table is reused unless refreshEntity is true, so changes made to the
            // entity's detail lists after the first call are not seen until a refresh.
            if (dataTable != null && !refreshEntity) return dataTable;
            if (MakeOutMode == Invoice_MakeOutMode.BillDetail)
            {
                dataTable = toPtypeDetails(Entity);
                return dataTable;
            }
            if (MakeOutMode == Invoice_MakeOutMode.BillIndex)
            {
                dataTable = toBillDetails(Entity);
                return dataTable;
            }
            if (MakeOutMode == Invoice_MakeOutMode.BillInput)
            {
                dataTable = toHandModeDetails(Entity);
                return dataTable;
            }
            // A mode outside the three returns null and leaves any cached table unchanged.
            return null;
        }
        /// <summary>
        /// These names must match the ones given to ToTbTable below, because ToParameters uses this
        /// name as the parameter's table type; for example, BillIndex gives dbo.TB_Bill_InvoiceBill
        /// built from Entity.Details.
        /// </summary>
        public string TableTypeName()
        {
            if (MakeOutMode == Invoice_MakeOutMode.BillInput)
            {
                return "TB_Bill_Invoice_HandMade";
            }
            if (this.MakeOutMode == Invoice_MakeOutMode.BillIndex)
            {
                return "TB_Bill_InvoiceBill";
            }
            if (this.MakeOutMode == Invoice_MakeOutMode.BillDetail)
            {
                return "TB_Bill_Invoice_PType";
            }
            return string.Empty;
        }
        DataTable toHandModeDetails(Bill_InvoiceIndex_Entity entity)
        {
            var details = entity.HandMadeDetails;
            var dbRows = this.IDbContext.ToTbTable("TB_Bill_Invoice_HandMade", details);
            return dbRows;
        }
        DataTable toBillDetails(Bill_InvoiceIndex_Entity entity)
        {
            var details = entity.Details;
            var dbRows = IDbContext.ToTbTable("TB_Bill_InvoiceBill", details);
            return dbRows;
        }
        DataTable toPtypeDetails(Bill_InvoiceIndex_Entity entity)
        {
            var details = entity.PtypeDetails;
            var dbRows = IDbContext.ToTbTable("TB_Bill_Invoice_PType", details);
            return dbRows;
        }
        public SqlDbParameters ToParameters(bool refreshEntity = false)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@BillNumberID", Entity.BillNumberID);
            parameters.Add("@BillType", Entity.BillType);
            parameters.Add("@details", this.ToDataTable(refreshEntity), $"dbo.{this.TableTypeName()}");
            return parameters;
        }
    }
}
