/*
 * Builds a parameter set from the selector's page parameters plus the session's operator and login
 * user. It runs the GP_QueryBillIndex_SelectSubcontractIndexAudit stored procedure with those
 * parameters and returns the result table as this data source's data. Query reads whatever
 * queryParams holds when it runs, so SetQueryParams must replace the parameters before the next
 * query. The remaining overrides return report identifiers to the base class.
 */
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using JalviTec.ORM;


namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSubcontractAuditBill
{
    [System.Serializable]
    public class SelectSubcontractAuditBillDataProvider : ReportMemoryDataSource<SelectSubcontractAuditBillPageParam>
    {

        public SelectSubcontractAuditBillDataProvider(SelectSubcontractAuditBillPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {

        }

        protected override DataTable Query()
        {



            var paras = new SqlDbParameters();
            // @OperatorID and @SID come from the session, not from queryParams, so the page's own
            // SID property plays no part in this query.
            paras.Add("@OperatorID", SessionManager.EID);
            paras.Add("@StartDate", queryParams.StartDate);
            paras.Add("@EndDate", queryParams.EndDate);
            paras.Add("@SID", SessionManager.GetLoginUserInfo().SID);

            paras.Add("@BID", queryParams.BID);
            paras.Add("@CID", queryParams.CID);
            paras.Add("@EID", queryParams.EID);
            paras.Add("@DID", queryParams.DID);
            paras.Add("@DealBID", queryParams.DealBID);
            paras.Add("@BillCode", queryParams.BillCode);
            paras.Add("@Explain", queryParams.Explain);
            paras.Add("@Comment", queryParams.Comment);
            paras.Add("@IfRedWord", queryParams.IfRedword);
            // Only DiyConditon and Maker pass through AsEmptyIfNull; the other strings go to the
            // procedure as they are.
            paras.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            paras.Add("@Remarks", queryParams.Remarks);
            paras.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            using (var connection = DbContextFactory.Create())
            {
                // The table is returned from inside the using block, so the connection is disposed
                // as the method returns.
                var dt = connection.QueryDataTable("GP_QueryBillIndex_SelectSubcontractIndexAudit", paras, commandType: System.Data.CommandType.StoredProcedure);
                return dt;
            }
        }

        public override void SetQueryParams(SelectSubcontractAuditBillPageParam argument)
        {
            // Only swaps the parameters; nothing is re-queried until Query runs again.
            this.queryParams = argument;
        }


        /// <summary>
        /// BillType is an int, so a value of 5 gives the report name "5".
        /// </summary>
        public override string reportName()
        {
            //此处是报表打印时才有用 
            //自制品加工开单
            return queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }



    }
}
