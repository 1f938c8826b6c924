/*
 * Writes the material lines of a subcontract material return bill, together with their serial
 * numbers, in one stored-procedure call. A first pass stamps each line with the header's
 * BillNumberID, BillType and SID, marks IsBaseUnitID and normalises FloatUID. The lines then
 * become one table-valued parameter. A second pass builds serial rows from each line's Serial,
 * Remarks1, Remarks2 and ShowOrder into a second table. Both tables go to
 * GP_Save_SubcontractMaterialBackBill inside the context's transaction.
 */
using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.Serial.Entity;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack
{
    internal class SubcontractMaterialMaterialBackDomainService
    {
        internal SubcontractMaterialMaterialBackDomainService()
        {

        }

        internal void Save(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var serialer = new SerialService();

            var db = context.dbContext;
            var inst = context.Entity;

            var detail = inst.Details;
            foreach (var item in detail)
            {
                item.BillNumberID = inst.BillNumberID;
                item.BillType = inst.BillType;
                item.SID = inst.SID;
                // True exactly when the auxiliary unit equals the stock unit. For example, MUID 3
                // with UID 3 gives true, while MUID 4 with UID 3 gives false.
                item.IsBaseUnitID = item.MUID == item.UID ? true : false;

                // With the double-unit setting off, FloatUID is always -1. With it on, only 0 is
                // replaced by -1.
                if (!UserConfigSetting.DoubleUnit)
                {
                    item.FloatUID = -1;
                }
                else
                {
                    item.FloatUID = item.FloatUID == 0 ? -1 : item.FloatUID;
                }
            }

            var dataTable = db.ToTbTable<SubcontractMaterialBackBill_Material_Entity>("TB_Bill_SubcontractMaterialBackBill_Material", detail);
            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@billNumberID", inst.BillNumberID);
            dbParameters.Add("@billType", inst.BillType);
            dbParameters.Add("@details", dataTable, "dbo.TB_Bill_SubcontractMaterialBackBill_Material");
            //序列号明细自动添加部分
            var serials = new List<SerialEntity>();
            // This second pass sees the same Details list, so every serial row is keyed by the
            // header's BillNumberID and the line's ShowOrder.
            foreach (var item in inst.Details)
            {
                serialer.AppendSerialToTable(serials, item.Serial, item.Remarks1, item.Remarks2, inst.BillNumberID, item.ShowOrder);
            }
            dbParameters.Add("@serials", serials.ToDataTable());
            db.Execute("GP_Save_SubcontractMaterialBackBill", dbParameters, db.Transaction, commandType: CommandType.StoredProcedure);
        }
    }
}
