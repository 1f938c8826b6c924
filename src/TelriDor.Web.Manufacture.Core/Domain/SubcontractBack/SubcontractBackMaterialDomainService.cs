/*
 * Writes the detail lines of a subcontract-back bill (entity.Details) to the database. Save first
 * stamps each line with the parent's SID and a draft flag, normalizes its FloatUID and collects
 * its serial data into a list. It then sends the lines as a table-valued parameter, with the
 * serials, to one stored procedure run on the context's open transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Config;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractBack
{
    public class SubcontractBackMaterialDomainService
    {

        internal SubcontractBackMaterialDomainService()
        { }

        internal void Save(DomainEntityContext<SubcontractBackBillIndex_Entity> context)
        {
            var serialService = new SerialService();
            var serials = new List<Web.BillPublicService.Serial.Entity.SerialInOutEntity>();
            var dbContext = context.dbContext;
            var entity = context.Entity;
            var details = entity.Details;

            foreach (var item in details)
            {
                // FloatUID becomes -1 when double units are off or the line holds 0; e.g. with
                // DoubleUnit on, 0 gives -1 and 5 stays 5.
                item.FloatUID = !UserConfigSetting.DoubleUnit ? -1 : ((item.FloatUID == 0) ? -1 : item.FloatUID);
                item.SID = context.Entity.SID;
                // Lines are drafts unless the whole bill is being modified.
                item.Draft = !entity.IsAllModify;
                serialService.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, entity.BillNumberID, item.ShowOrder, 1);
            }

            var parameters = new SqlDbParameters();

            parameters.Add("@billNumberID", entity.BillNumberID);
            parameters.Add("@billType", entity.BillType);

            var detailTable = dbContext.ToTbTable("TB_Bill_SubcontractBackBill", details);

            parameters.Add("@details", detailTable, "dbo.TB_Bill_SubcontractBackBill");
            parameters.Add("@serials", serials.ToDataTable());

            // Passing dbContext.Transaction makes this write commit or roll back with the caller's
            // other work.
            dbContext.Execute("GP_Save_SubcontractBackBill", parameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
    }
}
