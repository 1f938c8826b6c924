/*
 * Writes the product lines of a subcontract material return bill in one stored-procedure call.
 * Each line first takes the header's BillNumberID, BillType and SID, so the header must already
 * hold its final id. Each line's FloatUID is normalised as well. The list is then packed into a
 * table-valued parameter of type dbo.TB_Bill_SubcontractMaterialBackBill_Product and sent inside
 * the context's transaction.
 */
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterialBack
{
    public class SubcontractMaterialBackProductDomainService
    {
        internal SubcontractMaterialBackProductDomainService()
        {

        }

        internal void Save(DomainEntityContext<SubcontractMaterialBackBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var inst = context.Entity;

            var detail = inst.Products;
            for (int i = 0; i < detail.Count; i++)
            {
                detail[i].BillNumberID = inst.BillNumberID;
                detail[i].BillType = inst.BillType;
                detail[i].SID = inst.SID;
                // With the double-unit setting off, every line gets FloatUID -1. With it on, only
                // an unset 0 becomes -1, so a line with FloatUID 7 keeps 7.
                if(!UserConfigSetting.DoubleUnit)
                {
                    detail[i].FloatUID = -1;
                }
                else
                {
                    detail[i].FloatUID = detail[i].FloatUID == 0 ? -1 : detail[i].FloatUID;
                }
            }

            var dataTable = db.ToTbTable<SubcontractMaterialBackBill_Product_Entity>("TB_Bill_SubcontractMaterialBackBill_Product", detail);

            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@billNumberID", inst.BillNumberID);
            dbParameters.Add("@billType", inst.BillType);
            dbParameters.Add("@details", dataTable, "dbo.TB_Bill_SubcontractMaterialBackBill_Product");
            db.Execute("GP_Save_SubcontractMaterialBackBill_Product", dbParameters, db.Transaction, commandType: CommandType.StoredProcedure);
        }
    }
}
