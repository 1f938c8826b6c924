/*
 * Feeds the material-consumption summary grid. Each Query maps the grid's offset and size to a
 * page number and sends the summary filters, including PCIDs and BrandIDs, to the list stored
 * procedure, with nulls turned into empty strings. It takes the item count from an output
 * parameter and keeps four quantity totals from the second result set for DoSum. While IsFirst is
 * set, Query returns an empty table before clearing anything, so earlier totals stay as they were.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.MaterialLoss.List
{
    [Serializable]
    public class MaterialLossListDataProvider : ReportSpDataSource<MaterialLossListPageParams>
    {
        /// <summary>
        /// Index 0 receives the page of rows and index 1 the totals row after each procedure call.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        public MaterialLossListDataProvider(MaterialLossListPageParams argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }

        public override void SetQueryParams(MaterialLossListPageParams arguemnt)
        {
            // The new object's IsFirst decides whether later queries reach the database.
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
                // First 0 and count 25 give ceil(1 / 25) = 1, and first 50 gives ceil(51 / 25) =
                // 3. A count of 0 sends page 1 with page size 0.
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
            parameter.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            parameter.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            parameter.Add("@DisplayRules", queryParams.DisplayRules, DbType.Int32);
            parameter.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull()); 
            parameter.Add("@FinishTypes", queryParams.FinishTypes.AsEmptyIfNull());
            parameter.Add("@PageNo", pageNo);
            parameter.Add("@PageSize", count);
            // Declared as an output; its value, read after execution, becomes the item count.
            parameter.Add("@ColumnCount",0, DbType.Int32, ParameterDirection.Output);
            using (var db = DbContextFactory.Create())
            {
                table = db.ExecuteProcedureEx("Web_SearchMaterialLossList", parameter, null, null, CommandType.StoredProcedure);
            }
            SetItemCount(parameter.Get<int>("@ColumnCount"));
            // Cleared per query so an empty result shows no stale totals.
            sumData.Clear();
            if (table[0].Rows.Count > 0)
            {
                // Only quantity totals are kept here; the cost columns the detail provider reads
                // are not read.
                var dr = table[1].Rows[0];
                sumData.Add("qty", dr["totalqty"]);
                sumData.Add("bomqty", dr["totalbomqty"]);
                sumData.Add("lossqty", dr["losstotal"]);
                sumData.Add("saveqty", dr["savetotal"]);
            }
            return table[0];
        }


        protected override IHashObject DoSum(out int itemCount)
        {
            // Reports the base-held "intRowCount" value, 0 when missing, alongside the totals
            // built in Query.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }

        public override string reportName() { return "物料损耗统计"; }
    }
}
