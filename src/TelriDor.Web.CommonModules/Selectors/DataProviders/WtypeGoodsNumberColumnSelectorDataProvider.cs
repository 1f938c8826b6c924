/*
 * Loads the goods-number rows for one PID and WID into an in-memory provider by calling
 * Web_WtypeGoodsNumber once, without paging parameters. It declares qty, sqty, total and floatQty
 * as summary columns. SetQueryParams swaps in a whole new parameter object for the next load.
 */
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Repository;
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [System.Serializable]
    public class WtypeGoodsNumberColumnSelectorDataProvider : MemoryDataProviderBase<WtypeGoodsNumberColumnSelectorPageParam>
    {
        public WtypeGoodsNumberColumnSelectorDataProvider(WtypeGoodsNumberColumnSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        { }
        protected override System.Data.DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorID", this.queryParams.OperatorId);
            param.Add("@WID", this.queryParams.WID);
            param.Add("@PID", this.queryParams.PID);
            // Only the exact, case-sensitive value "goodsnumber" sends 1; null, empty or any other
            // text sends 0.
            param.Add("@isgoodsnumber", this.queryParams.IsSelectGoodsNumber.AsEmptyIfNull() == "goodsnumber" ? 1 : 0);
            param.Add("@billtypeid", this.queryParams.BillType);
            param.Add("@itemid", this.queryParams.ItemId);
            param.Add("@iscombined", this.queryParams.IsCombined);
            param.Add("@SID", this.queryParams.SID);
            param.Add("@isall", this.queryParams.IsAll);
            param.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());
            param.Add("@UnitRate", this.queryParams.UnitRate);
            using (IDbContext dbContext = this.DbContextFactory.Create())
            {
                return dbContext.QueryDataTable("Web_WtypeGoodsNumber", param, null, null, CommandType.StoredProcedure);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Registers the four summary columns without calling the base method.
            items.Add("qty");
            items.Add("sqty");
            items.Add("total");
            items.Add("floatQty");
        }

        public override void SetQueryParams(WtypeGoodsNumberColumnSelectorPageParam argument)
        {
            // Replaces the reference outright, so every field, including OperatorId and UnitRate,
            // comes from the new argument.
            this.queryParams = argument;
        }
    }
}
