/*
 * Runs the plan list query for the plan selector. Query maps queryParams onto a stored procedure
 * and returns the table, choosing the compute filter from FromMRP and IfCompute. The selector page
 * builds this provider in Initialize and reads its QueryData to choose the first plan for the
 * detail list. The overrides report kind 1 and use the search bill type as the report name.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadePlan
{
    [Serializable]
    public class SelectSelfMadePlanBillDataProvider:ReportMemoryDataSource<SelectSelfMadePlanBillQueryParams>
    {
        public SelectSelfMadePlanBillDataProvider(SelectSelfMadePlanBillQueryParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        public override void SetQueryParams(SelectSelfMadePlanBillQueryParams argument)
        {
            this.queryParams = argument;    
        }

        protected override DataTable Query()
        {
            var pars = new SqlDbParameters();
            // The operator comes from queryParams here, where the material provider reads it from
            // the session.
            pars.Add("@OperatorId", queryParams.OperatorId);
            pars.Add("@StartDate", queryParams.StartDate);
            pars.Add("@EndDate", queryParams.EndDate);
            pars.Add("@PlanStartDate", queryParams.PlanStartDate);
            pars.Add("@PlanEndDate", queryParams.PlanEndDate);
            pars.Add("@TaskState", queryParams.TaskState);
            pars.Add("@WID", queryParams.WID);
            pars.Add("@EID", queryParams.EID);
            pars.Add("@CheckEID", queryParams.CheckEID);
            pars.Add("@DealBID", queryParams.DealBID);
            pars.Add("@DID", queryParams.DID);
            pars.Add("@BillCode", queryParams.BillCode);
            pars.Add("@PID", queryParams.PID);
             pars.Add("@Explain", queryParams.Explain);
            pars.Add("@Comment", queryParams.Comment);
            pars.Add("@Remarks", queryParams.Remarks);
            pars.Add("@DiyConditon", queryParams.DiyConditon);
            // The bill type is sent under the procedure parameter name @SourceBillType.
            pars.Add("@SourceBillType", queryParams.BillType);
            pars.Add("@SearchBillType",queryParams.SearchBillType);
            // For example, FromMRP false sends "0,1" whatever IfCompute holds. FromMRP true with
            // IfCompute null or "" also sends "0,1". FromMRP true with IfCompute "1" sends "1".
            if (queryParams.FromMRP == false)
            {
                pars.Add("@ifCompute", "0,1");
            }
            else  
            {
                if (queryParams.IfCompute.AsEmptyIfNull()==string.Empty)
                {
                    pars.Add("@ifCompute", "0,1");
                }
                else
                {
                    pars.Add("@ifCompute", queryParams.IfCompute);
                }
            }
            

            var qdt = new DataTable();
            using (var dbContext = DbContextFactory.Create())
            {
                qdt = dbContext.QueryDataTable("Web_LoadPlanBillIndex", pars, commandType: CommandType.StoredProcedure);

            }
            return qdt;
        }

        public override string reportName()
        {
            // The report name is the search bill type's number as text, not BillType.
            return queryParams.SearchBillType.ToString();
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
