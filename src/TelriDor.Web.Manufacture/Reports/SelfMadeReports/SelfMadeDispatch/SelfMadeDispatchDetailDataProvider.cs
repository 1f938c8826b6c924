/*
 * Serves the dispatch detail report one page at a time. Query sends the filters and the page to
 * the Web_SearchDispatchBill stored procedure and returns its first result table as the page rows.
 * The first row of the second table carries the total row count and the column totals. Query
 * stores the count and copies the totals into the shared sumData, which DoSum returns and
 * AddSummaryItems turns into summary entries. Summary output therefore reflects whichever Query
 * call ran last. SetQueryParams swaps the filter object that Query reads.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeDispatch
{
    [Serializable]
    public class SelfMadeDispatchDetailDataProvider : ReportSpDataSource<SelfMadeDispatchDetailPageParam>
    {
        public SelfMadeDispatchDetailDataProvider(SelfMadeDispatchDetailPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }
        /// <summary>
        /// first is the zero-based row offset and count the page size, but the procedure expects a
        /// one-based page number plus size.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            DataTable[] dts = new DataTable[2];
            SqlDbParameters param = new SqlDbParameters();

            decimal pageNo = decimal.One;
            if (count != 0)
            {
                // Decimal division keeps the fraction before rounding up. For example, first=20
                // and count=10 give ceiling(21/10)=3, and first=0 gives page 1. A count of 0 keeps
                // page 1, which avoids dividing by zero.
                pageNo = Math.Ceiling((first + decimal.One) / count);
            }

            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            param.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            param.Add("@WIDs", queryParams.WID.AsEmptyIfNull());
            param.Add("@EIDs", queryParams.EID.AsEmptyIfNull());
            param.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            param.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            param.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            param.Add("@AuditStatus", queryParams.AuditState);
            param.Add("@AbortStatus", queryParams.AbortState);
            param.Add("@DoneStatus", queryParams.DoneState);
            param.Add("@ProcedureIds", queryParams.ProcedureId);
            param.Add("@ProcedureStatus", queryParams.ProcedureStatus);
            param.Add("@orderbillcode", queryParams.OrderBillcode);
            param.Add("@taskbillcode", queryParams.TaskBillcode);
            param.Add("@DiyConditon", queryParams.DiyConditon);
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            param.Add("@ShowType", queryParams.ShowType);
            param.Add("@RedoState", queryParams.RedoState);
            param.Add("@ProcedureType", queryParams.ProcedureType);
            param.Add("@PageNo", pageNo);
            param.Add("@PageSize", count);

            // With ShowType 1 the plan date range is sent blank, so plan dates only filter for
            // other show types.
            if (queryParams.ShowType == 1)
            {
                param.Add("@PlanStartDate", "");
                param.Add("@PlanEndDate", "");
            }
            else
            {
                param.Add("@PlanStartDate", queryParams.PlanStartDate.AsEmptyIfNull());
                param.Add("@PlanEndDate", queryParams.PlanEndDate.AsEmptyIfNull());
            }

            using (var db = DbContextFactory.Create())
            {
                // The result must contain at least two tables: page rows in dts[0] and a totals
                // row at dts[1].Rows[0].
                dts = db.ExecuteProcedureEx("Web_SearchDispatchBill", param, null, null, CommandType.StoredProcedure);
            }
            // The total is set even for an empty page because it comes from the totals table, not
            // from the returned rows.
            this.SetItemCount(Convert.ToInt32(dts[1].Rows[0]["count"]));

            // Clearing on every call stops totals from an earlier page or filter lingering. When
            // this page has no rows, sumData stays empty.
            sumData.Clear();
            if (dts[0].Rows.Count > 0)
            {
                DataRow sumRow = dts[1].Rows[0];
                sumData.Add("qty", sumRow["qty"]);
                sumData.Add("handoverqty", sumRow["handoverqty"]);
                sumData.Add("receiveqty", sumRow["receiveqty"]);
                sumData.Add("reachqty", sumRow["reachqty"]);
                sumData.Add("stopqty", sumRow["stopqty"]);
                sumData.Add("scrapqty", sumRow["scrapqty"]);
                sumData.Add("reportqty", sumRow["reportqty"]);
                this.SumDataAdd(sumData, dts[1], true, true, Config.UserConfigSetting.IsUseDefineTextSum);
            }

            return dts[0];
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData, left when the last page had no rows, adds no summary items at all.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("handoverqty", sumData["handoverqty"]);
                items.Add("receiveqty", sumData["receiveqty"]);
                items.Add("reachqty", sumData["reachqty"]);
                items.Add("stopqty", sumData["stopqty"]);
                items.Add("scrapqty", sumData["scrapqty"]);
                items.Add("reportqty", sumData["reportqty"]);
                this.AddSummaryItems(items, sumData, true, true, Config.UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from rowCount rather than sumData and falls back to 0 when
            // intRowCount is missing.
            itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override string reportName()
        {
            return "派工明细表";
        }

        public override void SetQueryParams(SelfMadeDispatchDetailPageParam argument)
        {
            // The whole parameter object is replaced, and the next Query call reads these values.
            queryParams = argument;
        }


    }
}
