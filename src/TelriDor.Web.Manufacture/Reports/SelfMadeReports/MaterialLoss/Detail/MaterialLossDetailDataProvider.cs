/*
 * Runs the detail report's stored procedure for one page of rows. Query turns the grid's row
 * offset and page size into a page number and sends every filter from the page parameters, with
 * nulls replaced by empty strings. It reads the item count from an output parameter and fills the
 * footer totals, including the two cost totals, from the second result set. DoSum then hands those
 * totals back. While the parameters still carry IsFirst, Query returns an empty table without
 * touching the database.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.MaterialLoss.Detail
{
    [Serializable]
    public class MaterialLossDetailDataProvider : ReportSpDataSource<MaterialLossDetailPageParams>
    {
        /// <summary>
        /// Holds the procedure's result sets: index 0 is the page of rows, index 1 the totals row.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        public MaterialLossDetailDataProvider(MaterialLossDetailPageParams argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }

        public override void SetQueryParams(MaterialLossDetailPageParams arguemnt)
        {
            // Replacing the parameters object is what ends the first-load state, because the next
            // Query checks this object's IsFirst.
            queryParams = arguemnt;
        }

        protected override DataTable Query(int first, int count)
        {
            if (queryParams.IsFirst)
            {
                return new DataTable();
            }
            var parameter = new SqlDbParameters();
            decimal pageNo = 1;
            if (count != 0)
            {
                // Converts a zero-based offset to a one-based page: first 20 and count 10 give
                // ceil(21 / 10) = 3. A count of 0 keeps page 1 and sends a page size of 0.
                pageNo = Math.Ceiling((first + 1) / (decimal)(count));
            }
            parameter.Add("@OperatorId", SessionManager.EID);
            parameter.Add("@Standard", queryParams.Standard, DbType.Int32);
            parameter.Add("@SaleStartDate", queryParams.SaleStartDate.AsEmptyIfNull());
            parameter.Add("@SaleEndDate", queryParams.SaleEndDate.AsEmptyIfNull());
            parameter.Add("@SaleBillCode", queryParams.SaleBillCode.AsEmptyIfNull());
            parameter.Add("@TaskStartDate", queryParams.TaskStartDate.AsEmptyIfNull());
            parameter.Add("@TaskEndDate", queryParams.TaskEndDate.AsEmptyIfNull());
            parameter.Add("@TaskBillCode", queryParams.TaskBillCode.AsEmptyIfNull());
            parameter.Add("@ReceiveStartDate", queryParams.ReceiveStartDate.AsEmptyIfNull());
            parameter.Add("@ReceiveEndDate", queryParams.ReceiveEndDate.AsEmptyIfNull());
            parameter.Add("@ReceiveBillCode", queryParams.ReceiveBillCode.AsEmptyIfNull());
            parameter.Add("@WIDs", queryParams.WID.AsEmptyIfNull());
            parameter.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            parameter.Add("@PRCIDs", queryParams.PRCID.AsEmptyIfNull());
            parameter.Add("@DisplayRules", queryParams.DisplayRules, DbType.Int32);
            parameter.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            parameter.Add("@FinishTypes", queryParams.FinishTypes.AsEmptyIfNull());
            parameter.Add("@PageNo", pageNo);
            parameter.Add("@PageSize", count);
            parameter.Add("@ColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            using (var db = DbContextFactory.Create())
            {
                table = db.ExecuteProcedureEx("Web_SearchMaterialLossDetail", parameter, null, null, CommandType.StoredProcedure);
            }
            // The output value is read after the procedure has run and becomes the grid's item
            // count.
            SetItemCount(parameter.Get<int>("@ColumnCount"));
            // Cleared on every real query so totals from an earlier search do not linger when this
            // one returns no rows.
            sumData.Clear();
            // Totals are read only when the page has rows, and the second result set must then
            // have at least one row.
            if (table[0].Rows.Count > 0)
            {
                var dr = table[1].Rows[0];
                sumData.Add("qty", dr["totalqty"]);
                sumData.Add("bomqty", dr["totalbomqty"]);
                sumData.Add("lossqty", dr["losstotal"]);
                sumData.Add("saveqty", dr["savetotal"]);
                sumData.Add("ptotal", dr["pcosttotal"]);
                sumData.Add("costtotal", dr["costtotal"]);
            }
            return table[0];
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The count comes from the base-held rowCount under "intRowCount", falling back to 0
            // when absent.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
        public override string reportName() { return "物料损耗明细"; }
    }
}
