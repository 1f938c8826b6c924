/*
 * Produces a sale detail report by running Web_QueryPtypeItemSaleBuyDetail with the page filters
 * and session values, then reshaping the rows in FormatData before the base ReportMemoryDataSource
 * holds them. FormatData sets the sign of the discount totals by bill type. It also splits each
 * row's quantity into inbound or outbound columns, so a row fills one side and leaves the other
 * DBNull. AddSummaryItems then names those split columns and the totals to sum, so the report
 * totals inbound and outbound quantities separately instead of netting them.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
namespace TelriDor.Web.ReportModules.Sale.PtypeItemSaleDetail
{
    [Serializable]
    public class PtypeItemSaleDetailDataProvider : ReportMemoryDataSource<PtypeItemSaleDetailPagaParams>
    {
        public PtypeItemSaleDetailDataProvider(PtypeItemSaleDetailPagaParams param) :
            base(
            ConnectionUtils.GetSessionConnectionString,
            param, true)
        {
            IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(PtypeItemSaleDetailPagaParams argument)
        {
            this.queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@OperatorID", SessionManager.EID);
            sqlParameters.Add("@BeginDate", this.queryParams.StartDate);
            sqlParameters.Add("@EndDate", this.queryParams.EndDate);
            sqlParameters.Add("@PIDS", this.queryParams.Pid);
            sqlParameters.Add("@BIDS", this.queryParams.Bid);
            sqlParameters.Add("@DealBIDS", this.queryParams.DealBid);
            sqlParameters.Add("@KIDS", this.queryParams.Kid);
            sqlParameters.Add("@cMode", this.queryParams.CMode);
            sqlParameters.Add("@PreQty", this.queryParams.PreQty);
            sqlParameters.Add("@PreTotal", this.queryParams.PreTotal);
            sqlParameters.Add("@OrderBy", this.queryParams.OrderBy);
            sqlParameters.Add("@sortfield", this.queryParams.SortField);
            // The account-set list comes from the user's settings, not from the page parameters.
            sqlParameters.Add("@SIDS", UserInfoSetting.SID);//多账套
            sqlParameters.Add("@EIDS", this.queryParams.Eid);
            sqlParameters.Add("@DIDS",this.queryParams.Did);
            sqlParameters.Add("@Billtype",this.queryParams.BillType);
            sqlParameters.Add("@itemid", this.queryParams.ItemId);
            sqlParameters.Add("@iscombined", this.queryParams.IsComined);
            // IsReporting is read from the base class state at the moment the query runs.
            sqlParameters.Add("@IsReporting", base.IsReporting);
            var result = new System.Data.DataTable();
            // The context lives only for this one query, and the table is formatted after the
            // context is disposed.
            using (IDbContext context = this.DbContextFactory.Create())
                result = context.QueryDataTable("Web_QueryPtypeItemSaleBuyDetail", sqlParameters, isNoLock: true);
            return FormatData(result);
        }

        /// <summary>
        /// 格式化数数用于统计
        /// </summary>
        /// <returns></returns>
        System.Data.DataTable FormatData(System.Data.DataTable table)
        {
            // The six added columns start as DBNull in every row, and the branches below fill
            // either the in trio or the out trio. FormatData must run only once per table, because
            // adding a column name that already exists throws.
            table.Columns.Add("outqty", typeof(decimal));
            table.Columns.Add("inqty", typeof(decimal));
            table.Columns.Add("ninqty", typeof(decimal));
            table.Columns.Add("noutqty", typeof(decimal));

            table.Columns.Add("finqty", typeof(decimal));
            table.Columns.Add("foutqty", typeof(decimal));
            //把数量拆分
            foreach (DataRow row in table.Rows)
            {
                // Bill types 45, 215 and 46 always end up negative: a discounttotal of 12.5 or
                // -12.5 both become -12.5, and ndiscounttotal follows the same rule.
                if (row["billtype"].ToString() == "45" || row["billtype"].ToString() == "215" || row["billtype"].ToString() == "46") //退货单,电子退货单,客户退单  取负
                {
                    row["discounttotal"] = (-Math.Abs(Convert.ToDecimal(row["discounttotal"]))).ToTotal();
                    row["ndiscounttotal"] = (-Math.Abs(Convert.ToDecimal(row["ndiscounttotal"]))).ToTotal();
                }
                else if (row["billtype"].ToString() == "160")//换货单
                {
                    // For bill type 160 the sign is flipped: 8 becomes -8 and -8 becomes 8, while
                    // zero stays zero because -Math.Abs(0) is 0.
                    if (Convert.ToDecimal(row["discounttotal"]) >= 0)
                    {
                        row["discounttotal"] = (-Math.Abs(Convert.ToDecimal(row["discounttotal"]))).ToTotal();
                        row["ndiscounttotal"] = (-Math.Abs(Convert.ToDecimal(row["ndiscounttotal"]))).ToTotal();
                    }
                    else
                    {
                        row["discounttotal"] = Math.Abs(Convert.ToDecimal(row["discounttotal"])).ToTotal();
                        row["ndiscounttotal"] = Math.Abs(Convert.ToDecimal(row["ndiscounttotal"])).ToTotal();
                    }
                }
                else
                {
                    // Every other bill type is forced positive.
                    row["discounttotal"] = Math.Abs(Convert.ToDecimal(row["discounttotal"])).ToTotal();
                    row["ndiscounttotal"] = Math.Abs(Convert.ToDecimal(row["ndiscounttotal"])).ToTotal();
                }


                // Only a quantity above zero counts as inbound; zero goes to the else branch and
                // shows as outqty 0.
                if (Convert.ToDecimal(row["qty"]) > 0)
                {
                    row["outqty"] = DBNull.Value;
                    row["noutqty"] = DBNull.Value;
                    row["foutqty"] = DBNull.Value;

                    row["inqty"] = Math.Abs(Convert.ToDecimal(row["qty"]));
                    // The converted quantity divides by unitrate, using 1 when unitrate is DBNull:
                    // qty 24 with unitrate 12 gives inqty 24 and ninqty 2. unitrate must be
                    // non-zero here.
                    row["ninqty"] = Math.Abs(Convert.ToDecimal(row["qty"])) / Convert.ToDecimal(row["unitrate"] is System.DBNull ? 1 : row["unitrate"]);

                    // nbrcqty is cleared to DBNull when it equals the converted quantity, e.g.
                    // ninqty 2 and nbrcqty 2. nbrcqty must not be DBNull at this point, because
                    // Convert.ToDecimal cannot convert it.
                    if (Convert.ToDecimal(row["ninqty"]) == Convert.ToDecimal(row["nbrcqty"]))
                    {
                        row["nbrcqty"] = DBNull.Value;
                    }

                    // finqty holds the magnitude of nqty, taken directly from that column rather
                    // than worked out from qty.
                    row["finqty"] = Math.Abs(Convert.ToDecimal(row["nqty"]));

                }
                else
                {
                    row["finqty"] = DBNull.Value;
                    row["inqty"] = DBNull.Value;
                    row["ninqty"] = DBNull.Value;

                    // Mirror of the inbound branch: a qty of -24 with unitrate 12 gives outqty 24
                    // and noutqty 2.
                    row["outqty"] = Math.Abs(Convert.ToDecimal(row["qty"]));
                    row["noutqty"] = Math.Abs(Convert.ToDecimal(row["qty"])) / Convert.ToDecimal(row["unitrate"] is System.DBNull ? 1 : row["unitrate"]);

                    if (Convert.ToDecimal(row["noutqty"]) == Convert.ToDecimal(row["nbrcqty"]))
                    {
                        row["nbrcqty"] = DBNull.Value;
                    }

                    row["foutqty"] = Math.Abs(Convert.ToDecimal(row["nqty"]));
                }
            }
            return table;
        }

        /// <summary>
        /// 增加合计列
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The split columns are summed separately, so rows with 10 in and 4 out total 10 and 4
            // rather than 6.
            items.Add("inqty");
            items.Add("ninqty");
            items.Add("finqty");

            items.Add("outqty");
            items.Add("noutqty");
            items.Add("foutqty");

            items.Add("discounttotal");  //折扣额
            items.Add("ndiscounttotal"); //辅币折扣额
            items.Add("taxtotal");
            // The base call is made after the local columns are added, passing two true flags and
            // the user's IsUseDefineTextSum setting straight through.
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// 下面是统计的标题名称
        /// </summary> 
        public override string reportName()
        {
            return "商品自由项销售查询";
        }
    }
}
