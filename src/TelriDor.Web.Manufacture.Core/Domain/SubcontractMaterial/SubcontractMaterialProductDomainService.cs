/*
 * Writes the product lines of a subcontract material bill to the database in one stored-procedure
 * call. Each line first takes the header's SID and a normalised FloatUID. The whole list is then
 * packed into a table-valued parameter of type dbo.TB_Bill_SubcontractMaterialBill_Product. It is
 * sent with the header's BillNumberID and BillType inside the context's current transaction.
 */
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System.Data;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractMaterial
{
    internal class SubcontractMaterialProductDomainService
    {
        internal SubcontractMaterialProductDomainService()
        {

        }

        internal void Save(DomainEntityContext<SubcontractMaterialBillIndex_Entity> context)
        {
            var db = context.dbContext;
            var inst = context.Entity;

            var detail = inst.Products;
            for (int i = 0; i < detail.Count; i++)
            {
                detail[i].SID = inst.SID;
                // With the double-unit setting off, every line gets FloatUID -1. With it on, only
                // an unset 0 becomes -1, so a chosen unit such as 5 stays 5.
                if(!UserConfigSetting.DoubleUnit)
                {
                    detail[i].FloatUID = -1;
                }
                else
                {
                    detail[i].FloatUID = detail[i].FloatUID == 0 ? -1 : detail[i].FloatUID;
                }
            }

            var dataTable = db.ToTbTable<SubcontractMaterialBill_Product_Entity>("TB_Bill_SubcontractMaterialBill_Product", detail);

            var dbParameters = new SqlDbParameters();
            dbParameters.Add("@billNumberID", inst.BillNumberID);
            dbParameters.Add("@billType", inst.BillType);
            dbParameters.Add("@details", dataTable, "dbo.TB_Bill_SubcontractMaterialBill_Product");
            db.Execute("GP_Save_SubcontractMaterialBill_Product", dbParameters, db.Transaction, commandType: CommandType.StoredProcedure);
        }
    }
}
