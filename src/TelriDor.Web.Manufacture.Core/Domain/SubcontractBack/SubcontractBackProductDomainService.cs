/*
 * Writes the product lines of a subcontract-back bill (entity.Products) to the database, mirroring
 * the detail-line save. Each line gets the parent's SID and a draft flag, its FloatUID is
 * normalized and its serial data is gathered. The lines then go as a table-valued parameter of the
 * product table type, with the serials, to one stored procedure on the context's transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Config;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractBack
{
    public class SubcontractBackProductDomainService
    {

        internal SubcontractBackProductDomainService()
        { }

        internal void Save(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
            var serialService = new SerialService();
            var serials = new List<Web.BillPublicService.Serial.Entity.SerialInOutEntity>();
            var dbContext = context.dbContext;
            var entity = context.Entity;
            var details = entity.Products;
            foreach (var item in details)
            {
                // With double units off, or FloatUID 0, the stored value is -1; with DoubleUnit
                // on, FloatUID 7 stays 7.
                item.FloatUID = !UserConfigSetting.DoubleUnit ? -1 : ((item.FloatUID == 0) ? -1 : item.FloatUID);
                item.SID = context.Entity.SID;
                item.Draft = !entity.IsAllModify;
                // The final argument is 0 here, where the detail-line save passes 1.
                serialService.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, entity.BillNumberID, item.ShowOrder, 0);
            }

            var parameters = new SqlDbParameters();

            parameters.Add("@billNumberID", entity.BillNumberID);
            parameters.Add("@billType", entity.BillType);

            // The table name and the SQL type name passed below must match for the stored
            // procedure to accept the rows.
            var detailTable = dbContext.ToTbTable("TB_Bill_SubcontractBackBill_Product", details);

            parameters.Add("@details", detailTable, "dbo.TB_Bill_SubcontractBackBill_Product");
            parameters.Add("@serials", serials.ToDataTable());

            // Runs inside dbContext.Transaction, so a failure here rolls back together with the
            // caller's work.
            dbContext.Execute("GP_Save_SubcontractBackBill_Product", parameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
    }
}
