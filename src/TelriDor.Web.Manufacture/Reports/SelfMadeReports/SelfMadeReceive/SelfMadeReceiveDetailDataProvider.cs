/*
 * Serves the rows and totals for the completion-acceptance detail report. Query turns the page
 * filters into parameters, calls the Web_SearchSelfMadeReceiveDetail procedure and expects two
 * result sets back. The first holds the page of detail rows. The second holds one row with the
 * total count and the column sums. Query stores those sums in sumData. AddSummaryItems later reads
 * sumData and hides the cost columns from users without cost rights.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceive
{
    using System;
    using System.Linq;
    using TelriDor.Web.Core.DataProviderQuery;
    using Galbenia.Web.Script;
    using System.Data;
    using TelriDor.DbConnection;
    using TelriDor;
    using Math = System.Math;
    using TelriDor.Web.Config;
    using JalviTec.ORM;

    [Serializable]
    public class SelfMadeReceiveDetailDataProvider : ReportSpDataSource<SelfMadeReceiveDetailPageParams>
    {
        /// <summary>
        /// Holds the result sets of the last Query call. The two-element array set here is replaced
        /// by whatever ExecuteProcedureEx returns, so index 0 is the detail rows and index 1 is the
        /// totals row.
        /// </summary>
        DataTable[] table = new DataTable[2];
        public SelfMadeReceiveDetailDataProvider(SelfMadeReceiveDetailPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {

            // Querying on first load is the default. It is turned off only when the params say the
            // page was opened from the menu (IsMenu).
            this.IsFirstSkipQuery = false;
            if (this.queryParams.IsMenu)
            {
                this.IsFirstSkipQuery = true;
            }
        }

        public override void SetQueryParams(SelfMadeReceiveDetailPageParams arguemnt)
        {
            this.queryParams = arguemnt;
        }

        /// <summary>
        /// first is the zero-based index of the first row wanted and count is the page size. The
        /// procedure pages the rows itself, so only a page number and page size are sent.
        /// </summary>
        protected override System.Data.DataTable Query(int first, int count)
        {
            #region 参数

            SqlDbParameters parameters = new SqlDbParameters();

            decimal pageNo = 1;

            if (count != 0)
            {
                // Converts a row offset into a one-based page number, e.g. first=40, count=20
                // gives ceil(41/20)=ceil(2.05)=3. When count is 0, pageNo stays 1 and PageSize 0
                // is passed through.
                pageNo = Math.Ceiling((first + 1) / (decimal)count);
            }

            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            parameters.Add("@WID", queryParams.WID.AsEmptyIfNull());
            parameters.Add("@KID", queryParams.KID.AsEmptyIfNull());
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@OrderBy", queryParams.OrderBy);
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            parameters.Add("@IsDraft", queryParams.IsDraft);
            parameters.Add("@FinishType", queryParams.FinishType);
            parameters.Add("@SelfMadeType", queryParams.SelfMadeType);
            parameters.Add("@DiyConditon", queryParams.DiyConditon);
            parameters.Add("@trashtype", queryParams.TrashType);
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);
            #endregion
            using (var db = DbContextFactory.Create())
            {
                // Both later steps index table[1], so the procedure must return a second result
                // set.
                table = db.ExecuteProcedureEx("Web_SearchSelfMadeReceiveDetail", parameters);


                // The total row count comes from the "count" column of the first row of the second
                // result set. That row must exist even when no detail rows match.
                SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));



                // sumData is cleared on each call so totals from an earlier search never survive.
                // They are refilled only when the current page has detail rows. Otherwise sumData
                // stays empty and AddSummaryItems adds nothing.
                sumData.Clear();
                if (table[0].Rows.Count > 0)
                {
                    var dr = table[1].Rows[0];
                    sumData.Add("qty", dr["qty"]);
                    sumData.Add("instockqty", dr["instockqty"]);
                    sumData.Add("materialtotal", dr["materialtotal"]);
                    sumData.Add("sharedirectlabour", dr["sharedirectlabour"]);
                    sumData.Add("shareaidedproduction", dr["shareaidedproduction"]);
                    sumData.Add("sharefatoryburden", dr["sharefatoryburden"]);
                    sumData.Add("shareotherfee", dr["shareotherfee"]);
                    sumData.Add("costtotal", dr["costtotal"]);
                    sumData.Add("actualtime", dr["actualtime"]);

                    SumDataAdd(sumData, table[1], true, true, UserConfigSetting.IsUseDefineTextSum);
                }

                return table[0];
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // The six cost sums are masked as "****" when the session EID is anything other
                // than 2 and LIMIT_CHECKCOSTPRICE is false. Quantity and time sums are always
                // shown.
                if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    items.Add("materialtotal", "****");
                    items.Add("sharedirectlabour", "****");
                    items.Add("sharefatoryburden", "****");
                    items.Add("shareotherfee", "****");
                    items.Add("shareaidedproduction", "****");
                    items.Add("costtotal", "****");
                    items.Add("qty", sumData["qty"]);
                    items.Add("actualtime", sumData["actualtime"]);
                    items.Add("instockqty", sumData["instockqty"]);
                }
                else
                {
                    items.Add("qty", sumData["qty"]);
                    items.Add("actualtime", sumData["actualtime"]);
                    items.Add("materialtotal", sumData["materialtotal"]);
                    items.Add("sharedirectlabour", sumData["sharedirectlabour"]);
                    items.Add("shareaidedproduction", sumData["shareaidedproduction"]);
                    items.Add("sharefatoryburden", sumData["sharefatoryburden"]);
                    items.Add("shareotherfee", sumData["shareotherfee"]);
                    items.Add("costtotal", sumData["costtotal"]);
                    items.Add("instockqty", sumData["instockqty"]);
                }
                AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);

            }

        }

        /// <summary>
        /// The item count is read from rowCount under the key "intRowCount", defaulting to 0, and
        /// the sums Query stored are returned.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);

            return sumData;
        }

        public override string reportName()
        {
            return "完工验收明细表";
        }
    }
}
