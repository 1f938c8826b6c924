/*
 * Stamps each product row with the index's SID and a normalized FloatUID, then sends all rows as
 * one table-valued parameter to a save procedure along with the bill number and type. FloatUID
 * becomes -1 unless the double-unit setting is on and the row's value is non-zero. For example, 5
 * stays 5, while 0 becomes -1.
 */
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Config;


namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    internal class SelfMadeMaterialBackProductDomainService
    {
        internal SelfMadeMaterialBackProductDomainService()
        {
        }
        internal void Save(DomainEntityContext<Bill_SelfMadeMaterialBackIndex_Entity> context)
        {
            var dbContext = context.dbContext;
            var entity = context.Entity;

            var details = entity.Products;
            for (int i = 0; i < details.Count; i++)
            {
                details[i].SID = entity.SID;
                details[i].FloatUID = UserConfigSetting.DoubleUnit ? (details[i].FloatUID == 0 ? -1 : details[i].FloatUID) : -1;
            }
            // The conversion runs after the loop, so the table holds the stamped values. An empty
            // Products list still calls the procedure, with no rows.
            var tbMaterialDt = dbContext.ToTbTable("TB_Bill_SelfMadeMaterialBcakBill_Product", details);

            SqlDbParameters paramDts = new SqlDbParameters();
            paramDts.Add("@billNumberID", entity.BillNumberID);
            paramDts.Add("@billType", entity.BillType);
            paramDts.Add("@details", tbMaterialDt, "dbo.TB_Bill_SelfMadeMaterialBcakBill_Product");

            dbContext.Execute("GP_Save_SelfMadeMaterialBackBill_Product", paramDts, commandType: CommandType.StoredProcedure);

        }
    }
}
