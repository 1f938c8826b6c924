/*
 * Turns each material detail into a row of a DataTable and collects its serial entries, then saves
 * both in one stored procedure call keyed by bill number and type. BillNumberID, BillType and SID
 * come from the index rather than the detail, so every row follows the index. This runs after the
 * index insert, so BillNumberID already holds the inserted value.
 */
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Models;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    internal class SelfMadeMaterialMaterialBackDomainService
    {

        internal SelfMadeMaterialMaterialBackDomainService()
        {
        }
        internal void Save(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var serialService = new SerialService();

            var dbContext = context.dbContext;
            var entity = context.Entity;

            var details = entity.Details;

            // These names define the DataTable columns and must include every name written to a
            // row below, since DataRow's indexer throws for an unknown column. Columns added by
            // name alone are string-typed, so each value is stored in its string form.
            string[] keys = new string[]
            {
                "BillNumberId",
                "BillType",
                "ID",
                "TaskBillNumberID",
                "TaskBillType",
                "TaskBillID",
                "SelfMadeType",
                "SID",
                "PID",
                "ItemID",
                "Qty",
                "KID",
                "CargoID",
                "CostPrice",
                "CostTotal",
                "WID",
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
                "Remarks",
                "ProcedureID",
            };

            DataTable dtMaterial = new DataTable();
            List<SerialEntity> lstSerialEntity = new List<SerialEntity>();
            foreach (var item in keys)
            {
                dtMaterial.Columns.Add(item);
            }
            foreach (var item in details)
            {
                // Serial entries for all details build up in one list, each call passing the bill
                // number and the row's ShowOrder.
                serialService.AppendSerialToTable(lstSerialEntity, item.Serial, item.Remarks1, item.Remarks2, entity.BillNumberID, item.ShowOrder);
                var row = dtMaterial.NewRow();
                row["BillNumberId"] = entity.BillNumberID;
                row["BillType"] = entity.BillType;
                row["ID"] = item.ID;
                row["TaskBillNumberID"] = item.TaskBillNumberID;
                row["TaskBillType"] = item.TaskBillType;
                row["TaskBillID"] = item.TaskBillID;
                row["SelfMadeType"] = item.SelfMadeType;
                row["SID"] = entity.SID;
                row["PID"] = item.PID;
                row["ItemID"] = item.ItemID;
                row["Qty"] = item.Qty;
                row["KID"] = item.KID;
                row["CargoID"] = item.CargoID;

                row["CostPrice"] = item.CostPrice;
                row["CostTotal"] = item.CostTotal;

                row["WID"] = item.WID;
                row["UID"] = item.UID;
                row["MUID"] = item.MUID;
                // Set to 1 when MUID equals UID and 0 otherwise. For example, UID 3 with MUID 3
                // gives 1, and MUID 4 gives 0.
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MQty"] = item.MQty;
                // Follows the same FloatUID rule as the product save: -1 unless double units are
                // on and the row's FloatUID is non-zero.
                row["FloatUID"] = UserConfigSetting.DoubleUnit ? (item.FloatUID == 0 ? -1 : item.FloatUID) : -1;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatQty"] = item.FloatQty;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                row["ShowOrder"] = item.ShowOrder;
                row["Draft"] = item.Draft;

                row["RedWord"] = item.RedWord;
                row["RelativeProductRowID"] = item.RelativeProductRowID;
                row["Remarks"] = item.Remarks;
                row["ProcedureID"] = item.ProcedureID;
                dtMaterial.Rows.Add(row);
            }


            SqlDbParameters paramDts = new SqlDbParameters();
            paramDts.Add("@billNumberID", entity.BillNumberID);
            paramDts.Add("@billType", entity.BillType);
            // Unlike the product save, @details is passed without a table type name. The serials
            // go as a second table built by ToDataTable.
            paramDts.Add("@details", dtMaterial);
            paramDts.Add("@serials", lstSerialEntity.ToDataTable());
            dbContext.Execute("GP_Save_SelfMadeMaterialBackBill", paramDts, commandType: CommandType.StoredProcedure);
        }
    }
}
