/*
 * Saves a subcontract receive bill's material lines. Each line in Details is adjusted in place and
 * its serial data is gathered. All lines then go as one table-valued parameter, with the serials,
 * to a stored procedure.
 */
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractReceive
{
    /// <summary>
    /// 分包领料发料单明细表的领域服务类
    /// </summary>
    public class SubcontractReceiveMaterialDomainService
    {
        internal SubcontractReceiveMaterialDomainService()
        {
        }

        /// <summary>
        /// 更新表(保存，修改会使用)
        /// </summary>
        /// <param name="context">上下文</param>>
        internal void Save(DomainEntityContext<Bill_SubcontractIndex_Entity> context)
        {
            SerialService serialService = new SerialService();
            List<SerialEntity> serialEntities = new List<SerialEntity>();
            var dbContext = context.dbContext;
            var indexEntity = context.Entity;
            var list = indexEntity.Details;
            foreach (var item in list)
            {
                // The floating unit is kept only when the double-unit setting is on and the value
                // is nonzero. With the setting on, 0 becomes -1 and 5 stays 5; with it off, the
                // value is always -1.
                item.FloatUID = UserConfigSetting.DoubleUnit ? item.FloatUID == 0 ? -1 : item.FloatUID : -1;
                // Flags the line as base unit when MUID equals UID.
                item.IsBaseUnitID = item.MUID == item.UID;
                // Serial rows are tagged with the bill number and the line's ShowOrder so they can
                // be matched to their line.
                serialService.AppendSerialToTable(serialEntities, item.Serial, item.Remarks1, item.Remarks2, indexEntity.BillNumberID, item.ShowOrder);
            }

            DataTable dataTable = dbContext.ToTbTable("TB_Bill_SubcontractReceiveBill", list);
            SqlDbParameters InputPars = new SqlDbParameters();
            InputPars.Add("@billNumberID", indexEntity.BillNumberID);
            InputPars.Add("@billType", indexEntity.BillType);
            InputPars.Add("@details", dataTable, "dbo." + "TB_Bill_SubcontractReceiveBill");
            InputPars.Add("@serials", serialEntities.ToDataTable());
            // Runs on the caller's transaction, so it commits or rolls back with the rest of the
            // save.
            dbContext.Execute("GP_Save_SubcontractReceiveBill", InputPars, dbContext.Transaction, null, CommandType.StoredProcedure);

             
        }
    }


}
