/*
 * Writes a bill's material lines by packing them into a DataTable and passing it to one stored
 * procedure, inside the caller's transaction, together with the serial numbers gathered from the
 * same lines. Save is called from SaveCore after the header is written, so entity.BillNumberID is
 * already set for every row.
 */
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial
{
    class SubcontractMaterialMaterialDomainService
    {
        internal SubcontractMaterialMaterialDomainService() { }
        internal void Save(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {

            var serialService = new SerialService();
            var db = context.dbContext;
            var entity = context.Entity;
            var details = entity.Details;
            // Each name here must match a key used in the row loop, because DataRow's indexer
            // throws ArgumentException for a column name the table lacks. Columns are added
            // without a type, so they default to string.
            string[] dtColumn = new[] {
                "BillNumberId",
                "BillType",
                "ID",
                "TaskBillNumberID",
                "TaskBillType",
                "TaskBillID",
                "SubcontractType",
                "SID",
                "PID",
                "ItemID",
                "Qty",
                "KID",
                "CargoID",
                "CostPrice",
                "CostTotal",
                "UID",
                "MUID",
                "IsBaseUnitID",
                "MUnitRate",
                "MUnitMsg",
                "MQty",
                "FloatUID",
                "FloatUnitRate",
                "FloatQty",
                "FloatUnitMsg",
                "GoodsNumber",
                "ProduceDate",
                "ValidDate",
                "ShowOrder",
                "Draft",
                "RedWord",
                "RelativeProductRowID",
                "Remarks"
            };
            DataTable dt = new DataTable();
            List<TelriDor.Web.BillPublicService.Serial.Entity.SerialEntity> serials = new List<TelriDor.Web.BillPublicService.Serial.Entity.SerialEntity>();
            foreach (var c in dtColumn)
            {
                dt.Columns.Add(c);
            }

            foreach (var item in details)
            {
                // Each line's Serial, Remarks1 and Remarks2 are passed to the serial list together
                // with the header's BillNumberID and the line's ShowOrder.
                serialService.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, entity.BillNumberID, item.ShowOrder);
                DataRow dr = dt.NewRow();
                dr["BillNumberId"] = entity.BillNumberID;
                dr["BillType"] = entity.BillType;
                dr["ID"] = item.ID;
                dr["TaskBillNumberID"] = item.TaskBillNumberID;
                dr["TaskBillType"] = item.TaskBillType;
                dr["TaskBillID"] = item.TaskBillID;
                dr["SubcontractType"] = item.SubcontractType;
                // SID and the bill keys are taken from the header, not from the line.
                dr["SID"] = entity.SID;
                dr["PID"] = item.PID;
                dr["ItemID"] = item.ItemID;
                dr["Qty"] = item.Qty;
                dr["KID"] = item.KID;
                dr["CargoID"] = item.CargoID;
                dr["CostPrice"] = item.CostPrice;
                dr["CostTotal"] = item.CostTotal;
                dr["UID"] = item.UID;
                dr["MUID"] = item.MUID;
                // The flag is recomputed from the units rather than read from item.IsBaseUnitID.
                // For example, MUID 3 with UID 3 gives 1, and MUID 4 with UID 3 gives 0.
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MQty"] = item.MQty;
                // With DoubleUnit off, the float unit is always -1. With it on, a FloatUID of 0
                // also becomes -1, while a value such as 5 stays 5.
                dr["FloatUID"] = UserConfigSetting.DoubleUnit ? item.FloatUID == 0 ? -1 : item.FloatUID : -1;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatQty"] = item.FloatQty;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                dr["ShowOrder"] = item.ShowOrder;
                dr["Draft"] = item.Draft;
                dr["RedWord"] = item.RedWord;
                dr["RelativeProductRowID"] = item.RelativeProductRowID;
                dr["Remarks"] = item.Remarks;
                dt.Rows.Add(dr);
            }
            var parame = new SqlDbParameters();
            parame.Add("@billNumberID", entity.BillNumberID);
            parame.Add("@billType", entity.BillType);
            parame.Add("@details", dt);
            parame.Add("@serials", serials.ToDataTable());
            // The header keys, the line table and the serial table go to the procedure in a single
            // call on the current transaction.
            db.Execute("GP_Save_SubcontractMaterialBill", parame, db.Transaction, null, CommandType.StoredProcedure);
        }
    }
}
