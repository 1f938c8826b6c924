/*
 * Serves a paged selector list through Web_SearchOneK_Bill and an exact-match lookup through
 * GP_ExactMatchInfoQuery. QueryExactly returns a table only when the filter matches exactly one
 * record. Query sends the page as a page number and size, then reads the procedure's output
 * parameters to set the item count and rebuild the qty and floatqty sums that DoSum later returns.
 * SetQueryParams refreshes only the parent id, the filter, the skip flag and the show-zero flag
 * between calls.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class KTypeSelectorDataProvider : SelectorSpDataProviderBase<KTypeSelecotrPageParam>
    {
        public KTypeSelectorDataProvider(KTypeSelecotrPageParam queryParams) : base(queryParams)
        {

        }


        protected override DataTable QueryExactly()
        {
            // When IsSkipExactQuery is set or the filter is empty, the method returns null without
            // touching the database.
            if (this.queryParams.IsSkipExactQuery)
                return null;

            if (this.queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Flag", 4);
                param.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@showStopk",0);

                using (var db = this.DbContextFactory.Create())
                {

                    var result = db.QueryDataTable("GP_ExactMatchInfoQuery", param, commandType: System.Data.CommandType.StoredProcedure);
                    // Zero matches and several matches both fall through to null, so only a unique
                    // hit counts as exact.
                    if (result.Rows.Count == 1)
                        return result;
                }
            }

            return null;
        }



        protected override DataTable Query( int first, int count)
        {
            using (var db = this.DbContextFactory.Create())
            { 
                var param = new SqlDbParameters();

                param.Add("@ParId", (this.queryParams.ParId).AsEmptyIfNull());
                param.Add("@Filter", (this.queryParams.Filter).AsEmptyIfNull());
                param.Add("@Mode", this.queryParams.Mode);
                param.Add("@BillType", this.queryParams.BillType);
                param.Add("@SID", this.queryParams.SID);
                // Converts the zero-based row offset to a one-based page number. With count 20,
                // first 0 gives ceil(1/20) = 1 and first 20 gives ceil(21/20) = 2, and an offset
                // that is not on a page boundary rounds up, so first 30 also gives page 2.
                param.Add("@intPageNo", Math.Ceiling((first + 1m) / count));
                param.Add("@intPageSize", count);
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@Include", this.queryParams.Include);
                param.Add("@AllotkFlag", this.queryParams.AllotkFlag);
                param.Add("@PID", this.queryParams.PID);
                param.Add("@ItemID", this.queryParams.ItemID);
                param.Add("@MUID", this.queryParams.MUID);
                param.Add("@ProduceDate", this.queryParams.ProduceDate);
                param.Add("@ValidDate", this.queryParams.ValidDate);
                param.Add("@GoodsNumber", this.queryParams.GoodsNumber);
                param.Add("@CostPrice", this.queryParams.CostPrice);
                // CargoID is added only when cargo-space management is on, and otherwise the
                // parameter is omitted.
                if (UserConfigSetting.mngcargospace)
                {
                    param.Add("@CargoID", this.queryParams.CargoID);
                }
                param.Add("@ShowZero", this.queryParams.ShowZero);
                //返回总记录数
                param.Add("@intRowCount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                param.Add("@Qty", 0, dbType: DbType.Decimal, direction: ParameterDirection.Output, size: 20, precision: 20, scale: 8);
                param.Add("@FloatQty", 0, dbType: DbType.Decimal, direction: ParameterDirection.Output, size: 20, precision: 20, scale: 8);
                var result= db.QueryDataTable("Web_SearchOneK_Bill", param, commandType: System.Data.CommandType.StoredProcedure);

                // Output parameters can be read only after the procedure has run. sumData is
                // cleared before the new values are added, so each call replaces the previous
                // page's sums.
                this.SetItemCount(param.Get<int>("@intRowCount"));
                this.sumData.Clear();
                this.sumData.Add("qty", param.Get<decimal>("@Qty"));
                this.sumData.Add("floatqty",param.Get<decimal>("@FloatQty"));
                return result;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            items.Add("qty");
            items.Add("floatqty");
            base.AddSummaryItems(items,sumData);
        }

        /// <summary>
        /// Returns the sums captured by the latest Query. The count comes from the inherited
        /// rowCount under the key intRowCount and defaults to 0.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override void SetQueryParams(KTypeSelecotrPageParam queryParams)
        {
                // The other parameters keep their constructor values.
                this.queryParams.ParId = (queryParams.ParId).AsEmptyIfNull();
                this.queryParams.Filter = (queryParams.Filter).AsEmptyIfNull();
                this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
                this.queryParams.ShowZero = queryParams.ShowZero;

        }
    }
}
