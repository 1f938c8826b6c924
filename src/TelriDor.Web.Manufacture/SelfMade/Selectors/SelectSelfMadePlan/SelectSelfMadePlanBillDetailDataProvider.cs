/*
 * Runs the detail query for a single plan. Query passes the bill number chosen on the plan
 * selector page, together with filter values, to a stored procedure and returns its table. The
 * compute filter follows the same FromMRP switch as the plan list query, but uses a different
 * fallback when IfCompute is empty. The overrides report kind 2 and use the search bill type as
 * the report name.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadePlan
{
    [Serializable]
    public class SelectSelfMadePlanBillDetailDataProvider :
        ReportMemoryDataSource<SelectSelfMadePlanBillDetailQueryParams>
    {
        public SelectSelfMadePlanBillDetailDataProvider(SelectSelfMadePlanBillDetailQueryParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        public override void SetQueryParams(SelectSelfMadePlanBillDetailQueryParams argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            var pars = new SqlDbParameters();
            pars.Add("@OperatorId", queryParams.OperatorId);
            // The selector page sets this to an empty string unless the page is MRP and the plan
            // list has at least one row.
            pars.Add("@BillNumberID", queryParams.BillNumberID);
            pars.Add("@TaskState", queryParams.TaskState);
            pars.Add("@PID", queryParams.PID);
            pars.Add("@WID", queryParams.WID);
            pars.Add("@DealBID", queryParams.DealBID);
            pars.Add("@PlanStartDate", queryParams.PlanStartDate);
            pars.Add("@PlanEndDate", queryParams.PlanEndDate);
            // The bill type goes under @sourceBillType, the same value the plan list sends as
            // @SourceBillType.
            pars.Add("@sourceBillType", queryParams.BillType);
            pars.Add("@SearchBillType", queryParams.SearchBillType);
            pars.Add("@Remarks", queryParams.Remarks);
            // When FromMRP is false, "0,1" is sent whatever IfCompute holds.
            if(queryParams.FromMRP==false)
            {
                pars.Add("@ifCompute", "0,1");
            }  
            else
            {
              
                if(queryParams.IfCompute.AsEmptyIfNull()==string.Empty)
                {
                    // The fallback here is the integer 0, not "0,1". For example, FromMRP true
                    // with IfCompute null sends 0 to this query, while the plan list query sends
                    // "0,1".
                    pars.Add("@ifCompute", 0);
                }
                else
                {
                    pars.Add("@ifCompute", queryParams.IfCompute);
                }
               
            }


            DataTable qdt = new DataTable();
            using (var dbContext = DbContextFactory.Create())
            {
                qdt = dbContext.QueryDataTable("Web_LoadPlanBillDetail",
                pars,    
                    commandType: CommandType.StoredProcedure);
            }
            return qdt;
        }

        public override string reportName()
        {
            return queryParams.SearchBillType.ToString();
        }
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Kind 2 here, where both plan list and material providers return 1.
        /// </summary>
        public override int GetType()
        {
            return 2;
        }
    }
}
