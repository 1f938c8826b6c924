/*
 * Saves the detail rows of a self-made receive bill. It normalises each row's unit fields and
 * gathers its serial numbers. It then packs the rows into a TB_Bill_SelfMadeReceiveBill table
 * parameter and passes them, with the serials, to the GP_Save_SelfMadeReceiveBill stored procedure
 * on the context's transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive
{
    public class SelfMadeReceiveMaterialDomainService
    {
        internal SelfMadeReceiveMaterialDomainService()
        {
        }

        internal void Save(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            // 把实际的序列号表数据提出来，并准备要插入数据库的序列号数据
            var serialService = new SerialService();
            var serials = new List<SerialEntity>();
            var dbContext = context.dbContext as IDbContext;
            var entity = context.Entity as Bill_SelfMadeIndex_Entity;
            var E = entity.Details;
            foreach (var item in E)
            {
                // FloatUID becomes -1 when double units are off, or when they are on and no unit
                // was chosen: 0 gives -1, while 7 stays 7 under double units.
                item.FloatUID = UserConfigSetting.DoubleUnit ? (item.FloatUID == 0 ? -1 : item.FloatUID) : -1;
                // 1 marks a row whose MUID equals its UID, and 0 marks any other row.
                item.IsBaseUnitID = item.MUID == item.UID ? 1 : 0;
                serialService.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, entity.BillNumberID, item.ShowOrder);
            }
            // The table is built after the loop so that it carries the normalised FloatUID and
            // IsBaseUnitID values.
            var table = dbContext.ToTbTable("TB_Bill_SelfMadeReceiveBill", E, null);
            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@billNumberID", entity.BillNumberID);
            dbParameters.Add("@billType", entity.BillType);
            dbParameters.Add("@details", table, "dbo.TB_Bill_SelfMadeReceiveBill");
            dbParameters.Add("@serials", serials.ToDataTable());

            // Passing dbContext.Transaction makes the procedure run inside the transaction the
            // context holds.
            dbContext.Execute("GP_Save_SelfMadeReceiveBill", dbParameters, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
        }
    }
}
