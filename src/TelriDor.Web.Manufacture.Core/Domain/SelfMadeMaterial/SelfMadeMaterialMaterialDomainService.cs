/*
 * Saves the material rows of a self-made material bill. Save copies each detail into an untyped
 * DataTable whose columns follow a fixed list, and collects serial entries per row at the same
 * time. It then sends both tables, with the bill's number and type, to one stored procedure inside
 * the context's transaction. The header's BillNumberID and SID are written into every row, so the
 * index must be saved first.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;
using TelriDor.Web.Config;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    internal class SelfMadeMaterialMaterialDomainService
    {
        internal SelfMadeMaterialMaterialDomainService()
        {
        }

        #region 保存单据

        internal void Save(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            SerialService serialService = new SerialService();
            var db = context.dbContext;
            var doMainEntity = context.Entity;
            List<Bill_SelfMadeMaterialBill_Entity> details = doMainEntity.Details;
            // These column names and their order make up the table passed as @details. Adding or
            // renaming a field means changing this list, the row assignments below and what the
            // stored procedure expects.
            string[] columns = new string[] { "BillNumberId","BillType","ID","TaskBillNumberID","TaskBillType","TaskBillID","FromBillNumberID","FromBillType","FromBillID","SelfMadeType","SID","PID","ItemID","Qty","KID","CargoID","CostPrice","CostTotal","WID","UID","MUID","IsBaseUnitID","MUnitRate","MUnitMsg","MQty","FloatUID","FloatUnitRate","FloatQty","FloatUnitMsg","GoodsNumber","ProduceDate","ValidDate","ShowOrder","Draft","RedWord","RelativeProductRowID","Remarks","ProcedureID"};
            //创建结构
            DataTable detailTable = new DataTable();
            // Columns are added without a type, so DataTable makes them string columns and every
            // assigned value is stored as text.
            foreach (string item in columns)
            {
                detailTable.Columns.Add(item);
            }

            List<SerialEntity> serialList = new List<SerialEntity>();
            foreach (var item in details)
            {
                // Each row's serial data is appended with the bill number and the row's ShowOrder,
                // which ties the serials to their row.
                serialService.AppendSerialToTable(serialList, item.Serial, item.Remarks1, item.Remarks2, doMainEntity.BillNumberID, item.ShowOrder);
                DataRow row = detailTable.NewRow();
                row["BillNumberId"] = doMainEntity.BillNumberID;
                row["BillType"] = doMainEntity.BillType;
                row["ID"] = item.ID;
                row["TaskBillNumberID"] = item.TaskBillNumberID;
                row["TaskBillType"] = item.TaskBillType;
                row["TaskBillID"] = item.TaskBillID;
                row["FromBillNumberID"] = item.FromBillNumberID;
                row["FromBillType"] = item.FromBillType;
                row["FromBillID"] = item.FromBillID;
                row["SelfMadeType"] = item.SelfMadeType;
                row["SID"] = doMainEntity.SID;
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
                // 1 when the secondary unit equals the base unit, otherwise 0; for example, MUID 3
                // and UID 3 give 1.
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MQty"] = item.MQty;
                // -1 when the double-unit setting is off or the row has no float unit (FloatUID
                // 0). With the setting on, FloatUID 5 stays 5.
                row["FloatUID"] = UserConfigSetting.DoubleUnit == false ? -1 : (item.FloatUID == 0 ? -1 : item.FloatUID);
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
                detailTable.Rows.Add(row);
            }
            var par = new SqlDbParameters();
            par.Add("@billNumberID", doMainEntity.BillNumberID);
            par.Add("@billType", doMainEntity.BillType);
            par.Add("@details", detailTable);//单据明细 dynamic powerOne类型或者继承自DataTable的类型                  
            par.Add("@serials", serialList.ToDataTable());
            // A single stored-procedure call writes all detail rows and serials; an empty Details
            // list still calls it with an empty details table.
            db.Execute("GP_Save_SelfMadeMaterialBill", param: par, transaction: db.Transaction, commandType: CommandType.StoredProcedure);
        }
        #endregion
    }
}
