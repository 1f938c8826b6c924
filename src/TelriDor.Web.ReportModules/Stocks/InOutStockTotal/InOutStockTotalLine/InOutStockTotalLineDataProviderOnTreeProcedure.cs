/*
 * Backs the flat stock in/out totals grid as a paged data provider. The base class calls Query
 * with a row offset and page size; Query turns them into a page number, runs the stored procedure,
 * records the total row count and caches the grand totals in sumData. AddSummaryItems later copies
 * that cache into the grid footer, so the footer only shows totals after Query has run on the same
 * instance. The filters come from the page parameter object stored by SetQueryParams.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.Core.DataProviderQuery;
namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalLine
{
    /// <summary>
    /// Serializable so the provider can be kept with the page state between paging calls.
    /// </summary>
    [Serializable]
    public class InOutStockTotalLineDataProvider : SpDataProviderBase<InOutStockTotalLinePageParam>
    {
        public InOutStockTotalLineDataProvider(InOutStockTotalLinePageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }
        /// <summary>
        /// Each query replaces all parameters; the flat view has no node expansion.
        /// </summary>
        public override void SetQueryParams(InOutStockTotalLinePageParam argument)
        {
            base.queryParams = argument;
        }
        /// <summary>
        /// Same procedure as the tree view. Here the grand totals are read from result set 2
        /// instead of result set 1.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters spm = new SqlDbParameters();

            decimal PageNo = 1;
            // The procedure pages by number, so the zero-based offset is converted: first 0 and
            // count 10 give page 1; first 20 and count 10 give 21/10 = 2.1, rounded up to page 3.
            // With count 0 the page stays 1 and a page size of 0 is sent.
            if (count != 0) PageNo = Math.Ceiling((first + 1.0M) / count);
            spm.Add("@OperatorID", SessionManager.EID);//操作员的ITEMID
            spm.Add("@StartDate", queryParams.StartDate);
            spm.Add("@EndDate", queryParams.EndDate);
            spm.Add("@PID", queryParams.PID);
            // ParID is always "00000".
            spm.Add("@ParID", "00000");//该点击的父ITEMID
            spm.Add("@KID", queryParams.KID.AsEmptyIfNull());//多仓库
            spm.Add("@EID", queryParams.EID.AsEmptyIfNull());
            spm.Add("@Categoryid", queryParams.Categoryid.AsEmptyIfNull());
            spm.Add("@unittype", queryParams.unittype);//按照哪个单位 1575库存单位，1577默认单位，1578主辅计量单位
            spm.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            spm.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());//排序
            spm.Add("@PageNo", PageNo);
            spm.Add("@PageSize", count);
            // The total row count comes back through this output parameter, which is read after
            // the procedure has run.
            spm.Add("@RowCount", 0, DbType.Int32, direction: ParameterDirection.Output);
            DataTable[] dts = null;
            // The context is disposed as soon as the procedure returns; everything later works on
            // the returned tables.
            using (IDbContext dbContext = DbContextFactory.Create())
            {
                dts = dbContext.ExecuteProcedureEx("Comm_StockChangeRepTree", spm, commandType: CommandType.StoredProcedure);
            }
            // The base uses this count for paging, while the returned table holds only the current
            // page.
            this.SetItemCount(spm.Get<int>("@RowCount"));
            // Only the movement columns up to otherin are summed. Closing stock, kcchange and
            // production totals are not carried in this view.
            if (dts[2].Rows.Count > 0)
            {
                this.sumData.Clear();
                // Each column name must exist in the procedure's result set 2; the DataRow indexer
                // throws ArgumentException for a missing one.
                this.sumData.Add("sqcqty", dts[2].Rows[0]["sqcqty"]);
                this.sumData.Add("sqctotal", dts[2].Rows[0]["sqctotal"]);
                this.sumData.Add("buyqty", dts[2].Rows[0]["buyqty"]);
                this.sumData.Add("buytotal", dts[2].Rows[0]["buytotal"]);
                this.sumData.Add("salebackqty", dts[2].Rows[0]["salebackqty"]);
                this.sumData.Add("salebacktotal", dts[2].Rows[0]["salebacktotal"]);
                this.sumData.Add("retailbackqty", dts[2].Rows[0]["retailbackqty"]);
                this.sumData.Add("retailbacktotal", dts[2].Rows[0]["retailbacktotal"]);
                this.sumData.Add("overflowqty", dts[2].Rows[0]["overflowqty"]);
                this.sumData.Add("overflowtotal", dts[2].Rows[0]["overflowtotal"]);
                this.sumData.Add("tjdbrkqty", dts[2].Rows[0]["tjdbrkqty"]);
                this.sumData.Add("tjdbrktotal", dts[2].Rows[0]["tjdbrktotal"]);
                this.sumData.Add("bjdbrkqty", dts[2].Rows[0]["bjdbrkqty"]);
                this.sumData.Add("bjdbrktotal", dts[2].Rows[0]["bjdbrktotal"]);
                this.sumData.Add("dbthrkqty", dts[2].Rows[0]["dbthrkqty"]);
                this.sumData.Add("dbthrktotal", dts[2].Rows[0]["dbthrktotal"]);
                this.sumData.Add("cghrqty", dts[2].Rows[0]["cghrqty"]);
                this.sumData.Add("cghrtotal", dts[2].Rows[0]["cghrtotal"]);
                this.sumData.Add("xshrqty", dts[2].Rows[0]["xshrqty"]);
                this.sumData.Add("xshrtotal", dts[2].Rows[0]["xshrtotal"]);
                this.sumData.Add("saleqty", dts[2].Rows[0]["saleqty"]);
                this.sumData.Add("saletotal", dts[2].Rows[0]["saletotal"]);
                this.sumData.Add("retaiqty", dts[2].Rows[0]["retaiqty"]);
                this.sumData.Add("retaitotal", dts[2].Rows[0]["retaitotal"]);
                this.sumData.Add("buybackqty", dts[2].Rows[0]["buybackqty"]);
                this.sumData.Add("buybacktotal", dts[2].Rows[0]["buybacktotal"]);
                this.sumData.Add("loseqty", dts[2].Rows[0]["loseqty"]);
                this.sumData.Add("losetotal", dts[2].Rows[0]["losetotal"]);
                this.sumData.Add("tjdbckqty", dts[2].Rows[0]["tjdbckqty"]);
                this.sumData.Add("tjdbcktotal", dts[2].Rows[0]["tjdbcktotal"]);
                this.sumData.Add("bjdbckqty", dts[2].Rows[0]["bjdbckqty"]);
                this.sumData.Add("bjdbcktotal", dts[2].Rows[0]["bjdbcktotal"]);
                this.sumData.Add("cghcqty", dts[2].Rows[0]["cghcqty"]);
                this.sumData.Add("cghctotal", dts[2].Rows[0]["cghctotal"]);
                this.sumData.Add("xshcqty", dts[2].Rows[0]["xshcqty"]);
                this.sumData.Add("xshctotal", dts[2].Rows[0]["xshctotal"]);
                this.sumData.Add("integralckqty", dts[2].Rows[0]["integralckqty"]);
                this.sumData.Add("integralcktotal", dts[2].Rows[0]["integralcktotal"]);
                this.sumData.Add("otheroutqty", dts[2].Rows[0]["otheroutqty"]);
                this.sumData.Add("otherouttotal", dts[2].Rows[0]["otherouttotal"]);
                this.sumData.Add("otherinqty", dts[2].Rows[0]["otherinqty"]);
                this.sumData.Add("otherintotal", dts[2].Rows[0]["otherintotal"]);
            }
            // Only the page rows from result set 0 are returned; the totals reach the grid through
            // sumData.
            return dts[0];
        }

        /// <summary>
        /// Reads the provider's own sumData field and ignores the argument of the same name.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Nothing is added until Query has filled sumData. The keys read here must stay in
            // step with the ones Query adds.
            if (this.sumData.Count > 0)
            {
                items.Add("sqcqty", this.sumData["sqcqty"]);
                items.Add("sqctotal", this.sumData["sqctotal"]);
                items.Add("buyqty", this.sumData["buyqty"]);
                items.Add("buytotal", this.sumData["buytotal"]);
                items.Add("salebackqty", this.sumData["salebackqty"]);
                items.Add("salebacktotal", this.sumData["salebacktotal"]);
                items.Add("retailbackqty", this.sumData["retailbackqty"]);
                items.Add("retailbacktotal", this.sumData["retailbacktotal"]);
                items.Add("overflowqty", this.sumData["overflowqty"]);
                items.Add("overflowtotal", this.sumData["overflowtotal"]);
                items.Add("tjdbrkqty", this.sumData["tjdbrkqty"]);
                items.Add("tjdbrktotal", this.sumData["tjdbrktotal"]);
                items.Add("bjdbrkqty", this.sumData["bjdbrkqty"]);
                items.Add("bjdbrktotal", this.sumData["bjdbrktotal"]);
                items.Add("dbthrkqty", this.sumData["dbthrkqty"]);
                items.Add("dbthrktotal", this.sumData["dbthrktotal"]);
                items.Add("cghrqty", this.sumData["cghrqty"]);
                items.Add("cghrtotal", this.sumData["cghrtotal"]);
                items.Add("xshrqty", this.sumData["xshrqty"]);
                items.Add("xshrtotal", this.sumData["xshrtotal"]);
                items.Add("saleqty", this.sumData["saleqty"]);
                items.Add("saletotal", this.sumData["saletotal"]);
                items.Add("retaiqty", this.sumData["retaiqty"]);
                items.Add("retaitotal", this.sumData["retaitotal"]);
                items.Add("buybackqty", this.sumData["buybackqty"]);
                items.Add("buybacktotal", this.sumData["buybacktotal"]);
                items.Add("loseqty", this.sumData["loseqty"]);
                items.Add("losetotal", this.sumData["losetotal"]);
                items.Add("tjdbckqty", this.sumData["tjdbckqty"]);
                items.Add("tjdbcktotal", this.sumData["tjdbcktotal"]);
                items.Add("bjdbckqty", this.sumData["bjdbckqty"]);
                items.Add("bjdbcktotal", this.sumData["bjdbcktotal"]);
                items.Add("cghcqty", this.sumData["cghcqty"]);
                items.Add("cghctotal", this.sumData["cghctotal"]);
                items.Add("xshcqty", this.sumData["xshcqty"]);
                items.Add("xshctotal", this.sumData["xshctotal"]);
                items.Add("integralckqty", this.sumData["integralckqty"]);
                items.Add("integralcktotal", this.sumData["integralcktotal"]);
                items.Add("otheroutqty", this.sumData["otheroutqty"]);
                items.Add("otherouttotal", this.sumData["otherouttotal"]);
                items.Add("otherinqty", this.sumData["otherinqty"]);
                items.Add("otherintotal", this.sumData["otherintotal"]);
            }
        }
    }
}
