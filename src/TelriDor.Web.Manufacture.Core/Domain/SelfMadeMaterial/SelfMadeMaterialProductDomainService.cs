/*
 * Saves the product rows of a self-made material bill through one stored procedure. Before the
 * call it stamps the header's SID and normalises FloatUID on each product in place.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using System.Data;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterial
{
    internal class SelfMadeMaterialProductDomainService
    {
        internal SelfMadeMaterialProductDomainService()
        {
        }

        #region 保存单据

        internal void Save(DomainEntityContext<Bill_SelfMadeMaterialIndex_Entity> context)
        {
            var db = context.dbContext;
            Bill_SelfMadeMaterialIndex_Entity doMainEntity = context.Entity;
            var products = doMainEntity.Products;

            for (int i = 0; i < products.Count; i++)
            {
                products[i].SID = doMainEntity.SID;
                // Changes the entity's own product objects. FloatUID becomes -1 when double units
                // are off or when it is 0; with the setting on, 0 becomes -1 and 7 stays 7.
                products[i].FloatUID = UserConfigSetting.DoubleUnit == false ? -1 : (products[i].FloatUID == 0 ? -1 : products[i].FloatUID);

            }

            // The database helper shapes the product list into the
            // TB_Bill_SelfMadeMaterialBill_Product table type, which is named again on the
            // @details parameter.
            var detailTable = db.ToTbTable("TB_Bill_SelfMadeMaterialBill_Product", products);//转成SQL中的表结构
            var par = new SqlDbParameters();
            par.Add("@billNumberID", doMainEntity.BillNumberID);
            par.Add("@billType", doMainEntity.BillType);
            par.Add("@details", detailTable, "dbo.TB_Bill_SelfMadeMaterialBill_Product");//单据明细 dynamic powerOne类型或者继承自DataTable的类型                  
            db.Execute("GP_Save_SelfMadeMaterialBill_Product", param: par, transaction: db.Transaction, commandType: CommandType.StoredProcedure);
        }
        #endregion
    }
}
