/*
 * Saves a subcontract receive bill's product lines, following the same steps as the material save.
 * Lines in Products get their floating unit normalised and their serials collected. They are then
 * sent with the serials to their own table type and stored procedure.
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
    /// 分包领料发料单生产明细表的领域服务类
    /// </summary>
    public class SubcontractReceiveProductDomainService
    {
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
            var list = indexEntity.Products;
            foreach (var item in list)
            {
                // Kept only with double units on and a nonzero value; otherwise -1, e.g. 0 gives
                // -1. Unlike material lines, no base-unit flag is set.
                item.FloatUID = UserConfigSetting.DoubleUnit ? item.FloatUID == 0 ? -1 : item.FloatUID : -1;
                serialService.AppendSerialToTable(serialEntities, item.Serial, item.Remarks1, item.Remarks2, indexEntity.BillNumberID, item.ShowOrder);
            }

            // The table type name must match the one passed for @details below.
            DataTable dataTable = dbContext.ToTbTable("TB_Bill_SubcontractReceiveBill_Product", list);
            SqlDbParameters InputPars = new SqlDbParameters();
            InputPars.Add("@billNumberID", indexEntity.BillNumberID);
            InputPars.Add("@billType", indexEntity.BillType);
            InputPars.Add("@details", dataTable, "dbo." + "TB_Bill_SubcontractReceiveBill_Product");
            InputPars.Add("@serials", serialEntities.ToDataTable());
            // Executes within the caller's open transaction.
            dbContext.Execute("GP_Save_SubcontractReceiveBill_Product", InputPars, dbContext.Transaction, null, CommandType.StoredProcedure);
        }
    }
}
