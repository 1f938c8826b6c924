/*
 * Pager data source for price rules. It runs the Web_GetPriceRoles procedure with the current
 * product tag and the use type given at construction. It then adds a pricetypevalue column to the
 * result. That column is filled by looking up each row's PRICETYPE code in the fixed PriceValue
 * map, giving the pages a display text beside each code.
 */
using System;
using System.Data;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using static TelriDor.Web.Core.VersionInfo;
namespace TelriDor.Web.BasicConfigModules.Base.PriceStrategy.DataSources
{
    [Serializable]
    public class SalePriceStrategyDataSourceProvider : DbPagerDataSource
    {
        public SalePriceStrategyDataSourceProvider(int UseType)
        {
            // The use type is kept in queryParams and parsed back with int.Parse when DoQuery
            // runs.
            queryParams["UseType"] = UseType;
        }

        protected override DataTable DoQuery()
        {
            using (var dbHelper = this.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                var result = dbHelper.ExecuteProcedure("Web_GetPriceRoles", new object[] {
                    ProductTag.ToString(),int.Parse(queryParams["UseType"].ToString()) });

                // The display column is added in memory after the procedure returns, so the
                // procedure does not supply it.
                result.Columns.Add("pricetypevalue", typeof(string));

                var len = PriceValue();

                foreach (DataRow item in result.Rows)
                {
                    // The lookup key is the PRICETYPE column text, which must match one of the
                    // PriceValue keys.
                    item["pricetypevalue"] = len[item["PRICETYPE"].ToString()];
                }

                return result;
            }
        }

        /// <summary>
        /// Returns a new map on each call, with thirteen codes: eight Sale-prefixed and five
        /// Buy-prefixed codes, each paired with its display text.
        /// </summary>
        public static HashObject PriceValue()
        {
            var hashval = new HashObject();
            hashval.Add("SaleSeniorPrice", "高级价格");
            hashval.Add("SalePromoPrice", "简易促销");
            hashval.Add("SaleVipPrice", "会员价");
            hashval.Add("SalePriceTrack", "销售价格跟踪");
            hashval.Add("SaleRecPrice", "销售最近价");
            hashval.Add("SaleStypePriceTrack", "分支机构间销售价格跟踪");
            hashval.Add("SaleStypeRecPrice", "分支机构间销售最近价格跟踪");
            hashval.Add("SalePrePrice", "预设售价");
            hashval.Add("BuyPriceTrack", "采购价格跟踪");
            hashval.Add("BuyRecPrice", "采购最近价");
            hashval.Add("BuyStypePriceTrack", "分支机构间采购价格跟踪");
            hashval.Add("BuyStypeRecPrice", "分支机构间采购最近价格跟踪");
            hashval.Add("BuyPrePrice", "预设进价");
            return hashval;
        }
    }
}
