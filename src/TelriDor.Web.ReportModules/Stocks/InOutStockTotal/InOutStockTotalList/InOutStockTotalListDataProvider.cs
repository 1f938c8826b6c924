/*
 * Runs the Comm_StockChangeRepTree stored procedure for one page of the tree stock in/out report.
 * SetQueryParams either replaces the filters or, on a double-click, changes only the parent id so
 * the same filters run for another node. Query pages the procedure, records the @RowCount output
 * as the item count and copies the first row of the second result set into the inherited sumData.
 * AddSummaryItems copies those keys into the grid's summary collection and DoSum returns sumData,
 * so totals exist only after Query has run.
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
namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalList
{
    [Serializable]
    public class InOutStockTotalListDataProvider : SpDataProviderBase<InOutStockTotalListPageParam>
    {
        /// <summary>
        /// Takes the same base arguments as the linear provider; unlike it, IsFirstSkipQuery is
        /// left as the base sets it.
        /// </summary>
        public InOutStockTotalListDataProvider(InOutStockTotalListPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }
        public override void SetQueryParams(InOutStockTotalListPageParam argument)
        {
            // A non-empty IsDoubleClick keeps every existing filter and changes only ParID. This
            // path needs queryParams to have been set by an earlier call, and a null queryParams
            // would throw NullReferenceException.
            if (!string.IsNullOrEmpty(argument.IsDoubleClick))
            {
                base.queryParams.ParID = argument.ParID;
            }
            else
            {
                // Any other call replaces the whole filter object, ParID included.
                base.queryParams = argument;
            }
           
        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters spm = new SqlDbParameters();

            decimal PageNo = 1;
            // The 1.0M literal makes the division decimal so Math.Ceiling rounds up. First 0 with
            // count 50 gives page 1; first 100 with count 50 gives ceil(101/50) = 3. Count 0 keeps
            // page 1 and avoids dividing by zero.
            if (count != 0) PageNo = Math.Ceiling((first + 1.0M) / count);
            spm.Add("@OperatorID", SessionManager.EID);//操作员的ITEMID
            spm.Add("@StartDate", queryParams.StartDate);
            spm.Add("@EndDate", queryParams.EndDate);
            // PID is an int and is sent as is, so 0 is passed when it was never set.
            spm.Add("@PID", queryParams.PID);
            // A null or empty ParID is sent as "00000".
            spm.Add("@ParID", string.IsNullOrEmpty(queryParams.ParID) ? "00000" : queryParams.ParID);//该点击的父ITEMID
            spm.Add("@KID", queryParams.KID.AsEmptyIfNull());//多仓库
            spm.Add("@EID", queryParams.EID.AsEmptyIfNull());
            spm.Add("@Categoryid", queryParams.Categoryid.AsEmptyIfNull());
            spm.Add("@unittype", queryParams.unittype);//按照哪个单位 1575库存单位，1577默认单位，1578主辅计量单位
            // Unlike the linear procedure, this one gets no UserCode, FullName, EntryCode,
            // standard, type or producingarea parameters.
            spm.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            spm.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());//排序
            spm.Add("@PageNo", PageNo);
            spm.Add("@PageSize", count);
            // The output parameter carries the count over all pages and is read only after the
            // procedure has run.
            spm.Add("@RowCount", 0, DbType.Int32, direction: ParameterDirection.Output);
            DataTable[] dts = null;
            using (IDbContext dbContext = DbContextFactory.Create())
            {
                // Two result sets are expected, the page rows and then the totals row; a shorter
                // array makes dts[1] throw IndexOutOfRangeException.
                dts = dbContext.ExecuteProcedureEx("Comm_StockChangeRepTree", spm, commandType: CommandType.StoredProcedure);
            }
            // SetItemCount gets the total over all pages, not the number of rows in dts[0].
            this.SetItemCount(spm.Get<int>("@RowCount"));
            if (dts[1].Rows.Count > 0)
            {
                // sumData is cleared only when a totals row exists, so an empty totals table
                // leaves the previous query's values in place.
                this.sumData.Clear();
                // Each key must equal both the totals column name and the key AddSummaryItems
                // reads. A missing column makes the DataRow indexer throw ArgumentException, and
                // DBNull values are stored unchanged.
                this.sumData.Add("sqcqty", dts[1].Rows[0]["sqcqty"]);
                this.sumData.Add("sqctotal", dts[1].Rows[0]["sqctotal"]);
                this.sumData.Add("buyqty", dts[1].Rows[0]["buyqty"]);
                this.sumData.Add("buytotal", dts[1].Rows[0]["buytotal"]);
                this.sumData.Add("salebackqty", dts[1].Rows[0]["salebackqty"]);
                this.sumData.Add("salebacktotal", dts[1].Rows[0]["salebacktotal"]);
                this.sumData.Add("retailbackqty", dts[1].Rows[0]["retailbackqty"]);
                this.sumData.Add("retailbacktotal", dts[1].Rows[0]["retailbacktotal"]);
                this.sumData.Add("overflowqty", dts[1].Rows[0]["overflowqty"]);
                this.sumData.Add("overflowtotal", dts[1].Rows[0]["overflowtotal"]);
                this.sumData.Add("tjdbrkqty", dts[1].Rows[0]["tjdbrkqty"]);
                this.sumData.Add("tjdbrktotal", dts[1].Rows[0]["tjdbrktotal"]);
                this.sumData.Add("bjdbrkqty", dts[1].Rows[0]["bjdbrkqty"]);
                this.sumData.Add("bjdbrktotal", dts[1].Rows[0]["bjdbrktotal"]);
                this.sumData.Add("dbthrkqty", dts[1].Rows[0]["dbthrkqty"]);
                this.sumData.Add("dbthrktotal", dts[1].Rows[0]["dbthrktotal"]);
                this.sumData.Add("cghrqty", dts[1].Rows[0]["cghrqty"]);
                this.sumData.Add("cghrtotal", dts[1].Rows[0]["cghrtotal"]);
                this.sumData.Add("xshrqty", dts[1].Rows[0]["xshrqty"]);
                this.sumData.Add("xshrtotal", dts[1].Rows[0]["xshrtotal"]);
                this.sumData.Add("saleqty", dts[1].Rows[0]["saleqty"]);
                this.sumData.Add("saletotal", dts[1].Rows[0]["saletotal"]);
                this.sumData.Add("retaiqty", dts[1].Rows[0]["retaiqty"]);
                this.sumData.Add("retaitotal", dts[1].Rows[0]["retaitotal"]);
                this.sumData.Add("buybackqty", dts[1].Rows[0]["buybackqty"]);
                this.sumData.Add("buybacktotal", dts[1].Rows[0]["buybacktotal"]);
                this.sumData.Add("loseqty", dts[1].Rows[0]["loseqty"]);
                this.sumData.Add("losetotal", dts[1].Rows[0]["losetotal"]);
                this.sumData.Add("tjdbckqty", dts[1].Rows[0]["tjdbckqty"]);
                this.sumData.Add("tjdbcktotal", dts[1].Rows[0]["tjdbcktotal"]);
                this.sumData.Add("bjdbckqty", dts[1].Rows[0]["bjdbckqty"]);
                this.sumData.Add("bjdbcktotal", dts[1].Rows[0]["bjdbcktotal"]);
                this.sumData.Add("cghcqty", dts[1].Rows[0]["cghcqty"]);
                this.sumData.Add("cghctotal", dts[1].Rows[0]["cghctotal"]);
                this.sumData.Add("xshcqty", dts[1].Rows[0]["xshcqty"]);
                this.sumData.Add("xshctotal", dts[1].Rows[0]["xshctotal"]);
                this.sumData.Add("integralckqty", dts[1].Rows[0]["integralckqty"]);
                this.sumData.Add("integralcktotal", dts[1].Rows[0]["integralcktotal"]);
                this.sumData.Add("otheroutqty", dts[1].Rows[0]["otheroutqty"]);
                this.sumData.Add("otherouttotal", dts[1].Rows[0]["otherouttotal"]);
                this.sumData.Add("otherinqty", dts[1].Rows[0]["otherinqty"]);
                this.sumData.Add("otherintotal", dts[1].Rows[0]["otherintotal"]);
                this.sumData.Add("bqcqty", dts[1].Rows[0]["bqcqty"]);
                this.sumData.Add("bqctotal", dts[1].Rows[0]["bqctotal"]);
                this.sumData.Add("kcchange", dts[1].Rows[0]["kcchange"]);

                // The packaging, material, sub-material and finished-goods return pairs follow the
                // same key rule; changing one key means changing it here, in AddSummaryItems and
                // in the procedure.
                this.sumData.Add("packetrkqty", dts[1].Rows[0]["packetrkqty"]);
                this.sumData.Add("packetrktotal", dts[1].Rows[0]["packetrktotal"]);
                this.sumData.Add("packetckqty", dts[1].Rows[0]["packetckqty"]);
                this.sumData.Add("packetcktotal", dts[1].Rows[0]["packetcktotal"]);

                this.sumData.Add("materialqty", dts[1].Rows[0]["materialqty"]);
                this.sumData.Add("materialtotal", dts[1].Rows[0]["materialtotal"]);
                this.sumData.Add("materiabackqty", dts[1].Rows[0]["materiabackqty"]);
                this.sumData.Add("materiabacktotal", dts[1].Rows[0]["materiabacktotal"]);
                this.sumData.Add("recieveqty", dts[1].Rows[0]["recieveqty"]);
                this.sumData.Add("recievetotal", dts[1].Rows[0]["recievetotal"]);

                this.sumData.Add("submaterialqty", dts[1].Rows[0]["submaterialqty"]);
                this.sumData.Add("submaterialtotal", dts[1].Rows[0]["submaterialtotal"]);
                this.sumData.Add("submateriabackqty", dts[1].Rows[0]["submateriabackqty"]);
                this.sumData.Add("submateriabacktotal", dts[1].Rows[0]["submateriabacktotal"]);
                this.sumData.Add("subrecieveqty", dts[1].Rows[0]["subrecieveqty"]);
                this.sumData.Add("subrecievetotal", dts[1].Rows[0]["subrecievetotal"]);
                this.sumData.Add("subbackqty", dts[1].Rows[0]["subbackqty"]);
                this.sumData.Add("subbacktotal", dts[1].Rows[0]["subbacktotal"]);
            }
            // Only the page rows are returned; the totals travel through sumData to DoSum.
            return dts[0];
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // The argument hides the sumData field, and nothing is added while it is empty.
            if (sumData.Count > 0)
            {
                // Keys are read by name, so the order here, with the closing balance and kcchange
                // last, does not depend on the order Query stored them in.
                items.Add("sqcqty", sumData["sqcqty"]);
                items.Add("sqctotal", sumData["sqctotal"]);
                items.Add("buyqty", sumData["buyqty"]);
                items.Add("buytotal", sumData["buytotal"]);
                items.Add("salebackqty", sumData["salebackqty"]);
                items.Add("salebacktotal", sumData["salebacktotal"]);
                items.Add("retailbackqty", sumData["retailbackqty"]);
                items.Add("retailbacktotal", sumData["retailbacktotal"]);
                items.Add("overflowqty", sumData["overflowqty"]);
                items.Add("overflowtotal", sumData["overflowtotal"]);
                items.Add("tjdbrkqty", sumData["tjdbrkqty"]);
                items.Add("tjdbrktotal", sumData["tjdbrktotal"]);
                items.Add("bjdbrkqty", sumData["bjdbrkqty"]);
                items.Add("bjdbrktotal", sumData["bjdbrktotal"]);
                items.Add("dbthrkqty", sumData["dbthrkqty"]);
                items.Add("dbthrktotal", sumData["dbthrktotal"]);
                items.Add("cghrqty", sumData["cghrqty"]);
                items.Add("cghrtotal", sumData["cghrtotal"]);
                items.Add("xshrqty", sumData["xshrqty"]);
                items.Add("xshrtotal", sumData["xshrtotal"]);
                items.Add("saleqty", sumData["saleqty"]);
                items.Add("saletotal", sumData["saletotal"]);
                items.Add("retaiqty", sumData["retaiqty"]);
                items.Add("retaitotal", sumData["retaitotal"]);
                items.Add("buybackqty", sumData["buybackqty"]);
                items.Add("buybacktotal", sumData["buybacktotal"]);
                items.Add("loseqty", sumData["loseqty"]);
                items.Add("losetotal", sumData["losetotal"]);
                items.Add("tjdbckqty", sumData["tjdbckqty"]);
                items.Add("tjdbcktotal", sumData["tjdbcktotal"]);
                items.Add("bjdbckqty", sumData["bjdbckqty"]);
                items.Add("bjdbcktotal", sumData["bjdbcktotal"]);
                items.Add("cghcqty", sumData["cghcqty"]);
                items.Add("cghctotal", sumData["cghctotal"]);
                items.Add("xshcqty", sumData["xshcqty"]);
                items.Add("xshctotal", sumData["xshctotal"]);
                items.Add("integralckqty", sumData["integralckqty"]);
                items.Add("integralcktotal", sumData["integralcktotal"]);
                items.Add("otheroutqty", sumData["otheroutqty"]);
                items.Add("otherouttotal", sumData["otherouttotal"]);
                items.Add("otherinqty", sumData["otherinqty"]);
                items.Add("otherintotal", sumData["otherintotal"]);

                items.Add("packetrkqty", sumData["packetrkqty"]);
                items.Add("packetrktotal", sumData["packetrktotal"]);
                items.Add("packetckqty", sumData["packetckqty"]);
                items.Add("packetcktotal", sumData["packetcktotal"]);

                items.Add("materialqty", sumData["materialqty"]);
                items.Add("materialtotal", sumData["materialtotal"]);
                items.Add("materiabackqty", sumData["materiabackqty"]);
                items.Add("materiabacktotal", sumData["materiabacktotal"]);
                items.Add("recieveqty", sumData["recieveqty"]);
                items.Add("recievetotal", sumData["recievetotal"]);

                items.Add("submaterialqty", sumData["submaterialqty"]);
                items.Add("submaterialtotal", sumData["submaterialtotal"]);
                items.Add("submateriabackqty", sumData["submateriabackqty"]);
                items.Add("submateriabacktotal", sumData["submateriabacktotal"]);
                items.Add("subrecieveqty", sumData["subrecieveqty"]);
                items.Add("subrecievetotal", sumData["subrecievetotal"]);
                items.Add("subbackqty", sumData["subbackqty"]);
                items.Add("subbacktotal", sumData["subbacktotal"]);
                // kcchange is the only key without a qty/total pair.
                items.Add("bqcqty", sumData["bqcqty"]);
                items.Add("bqctotal", sumData["bqctotal"]);
                items.Add("kcchange", sumData["kcchange"]);
            }
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // The count comes from the inherited rowCount store under "intRowCount" and defaults
            // to 0. sumData is returned as the last Query left it.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
    }
}
