/*
 * Supplies a bill report by running GP_QueryBillIndex_AllotApplyIndexAudit with filters from a
 * SelectAllotApplyBillPageParam. Query builds the SQL parameters and returns the procedure's
 * DataTable. SetQueryParams swaps in a new parameter object before the next Query. The report type
 * is "bill" and the report name is fixed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Web;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec;
namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SelectAllotApplyBillDataProvider : ReportMemoryDataSource<SelectAllotApplyBillPageParam>
    {
        public SelectAllotApplyBillDataProvider(SelectAllotApplyBillPageParam queryParams) :
            base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        protected override DataTable Query()
        {
            DataTable Source = new DataTable();

            SqlDbParameters Parameters = new SqlDbParameters();
            // The operator comes from the session rather than from the page parameters.
            Parameters.Add("@OperatorID", SessionManager.EID);
            Parameters.Add("@StartDate", queryParams.StartDate);
            Parameters.Add("@EndDate", queryParams.EndDate);
            Parameters.Add("@ReachDate", queryParams.ReachDate);
            // BillCode, Comment and Explain are passed as they are, without AsEmptyIfNull, so a
            // null reaches the parameter list unchanged.
            Parameters.Add("@BillCode", queryParams.BillCode);
            Parameters.Add("@SID", queryParams.SID ?? 0);
            Parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            Parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            Parameters.Add("@KInID", queryParams.KInID.AsEmptyIfNull());
            Parameters.Add("@KOutID", queryParams.KOutID.AsEmptyIfNull());
            Parameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            Parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            // Including completed bills sends 1 and excluding them sends 0; for example,
            // IsIncludeCompleted = true gives @CompletedNotClude = 1.
            Parameters.Add("@CompletedNotClude", queryParams.IsIncludeCompleted ? 1 : 0);
            Parameters.Add("@Comment", queryParams.Comment);
            Parameters.Add("@Explain", queryParams.Explain);
            // A null OrderStatus is sent as the string "0".
            Parameters.Add("@OrderStatus", queryParams.OrderStatus == null ? "0" : queryParams.OrderStatus);
            Parameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            Parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            using (var context = DbContextFactory.Create())
            {
                Source = context.QueryDataTable("GP_QueryBillIndex_AllotApplyIndexAudit", Parameters, commandType: CommandType.StoredProcedure);
            }
            return Source;
        }


        public override void SetQueryParams(SelectAllotApplyBillPageParam queryParams)
        {
            // The reference itself is stored, so later changes to the caller's object also change
            // what the next Query sends.
            this.queryParams = queryParams;
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            //1报损报溢2价格录入库存调整3账户调整
            return 1;
        }

        public override string reportName()
        {
            //单据名称固定
            return "22";
        }
    }
}
