/*
 * Saves the product rows of a self-made receive bill from entity.Products. It normalises each
 * row's FloatUID, copies the header's BillType onto the row and gathers the row's serials. It then
 * passes the rows, as a TB_Bill_SelfMadeReceiveBill_Product table parameter, together with the
 * serials to the GP_Save_SelfMadeReceiveBill_Product stored procedure on the context's
 * transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;
using TelriDor.Web.Config;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeReceive
{
    public class SelfMadeReceiveProductDomainService
    {
        internal void Save(DomainEntityContext<Bill_SelfMadeIndex_Entity> context)
        {
            //把实际的序列号表数据提出来，并准备要插入数据库的序列号数据
            var serialService = new SerialService();
            var serials = new List<SerialEntity>();

            var dbContext = context.dbContext as IDbContext;
            var entity = context.Entity as Bill_SelfMadeIndex_Entity;
            var E = entity.Products;

            foreach (var item in E)
            {
                // -1 unless double units are on and a unit was chosen: 0 becomes -1, while 4 stays
                // 4 under double units.
                item.FloatUID = UserConfigSetting.DoubleUnit ? (item.FloatUID == 0 ? -1 : item.FloatUID) : -1;
                // Copied from the header so that every row in the table parameter carries the
                // bill's type.
                item.BillType = entity.BillType;

                serialService.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, entity.BillNumberID, item.ShowOrder);
            }
            // Built after the loop so the table holds the normalised FloatUID and copied BillType
            // values.
            var table = dbContext.ToTbTable("TB_Bill_SelfMadeReceiveBill_Product", E, null);
            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@billNumberID", entity.BillNumberID);
            dbParameters.Add("@billType", entity.BillType);
            dbParameters.Add("@details", table, "dbo.TB_Bill_SelfMadeReceiveBill_Product");
            dbParameters.Add("@serials", serials.ToDataTable());
            dbContext.Execute("GP_Save_SelfMadeReceiveBill_Product", dbParameters, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
        }
    }
}
