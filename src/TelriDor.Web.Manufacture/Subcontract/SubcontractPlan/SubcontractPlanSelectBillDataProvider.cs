/*
 * Feeds the subcontract plan bill selector. Query sends the page filters, including done, abort
 * and audit status and PID, together with the session operator, to the
 * Web_QuerySubcontractPlanBillIndexDraft stored procedure and returns its rows. The other
 * overrides return the fixed report type "bill", the number 1, and the bill type as the report
 * name.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPlan
{
    [Serializable()]
    public class SubcontractPlanSelectBillDataProvider : ReportMemoryDataSource<SubcontractPlanSelectBillPageParams>
    {

        public SubcontractPlanSelectBillDataProvider(SubcontractPlanSelectBillPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }
        

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(SubcontractPlanSelectBillPageParams argument)
        {
            base.queryParams = argument;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {   
            DataTable dataTable = new DataTable();
            var parm = new SqlDbParameters();
            // @OperatorId is the signed-in user from the session, while @EId below is the page's
            // EID filter.
            parm.Add("@OperatorId", SessionManager.EID);
            parm.Add("@BeginDate", this.queryParams.StartDate);
            parm.Add("@EndDate", this.queryParams.EndDate);
			
            parm.Add("@DoneStatus", this.queryParams.DoneStatus);
            
            parm.Add("@AbortStatus", this.queryParams.AbortStatus);
            parm.Add("@IfAudit", this.queryParams.IfAudit);

            parm.Add("@SId", this.queryParams.SID);
            parm.Add("@DealBID", this.queryParams.DealBID);
            parm.Add("@EId", this.queryParams.EID);
            parm.Add("@DID", this.queryParams.DID);
            parm.Add("@Maker", this.queryParams.Maker);
            // Only BillCode and DiyConditon are mapped from null to empty; the other strings,
            // Remark included, are sent as they are.
            parm.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parm.Add("@PID", this.queryParams.PID);
            
            parm.Add("@explain", this.queryParams.Explain);
            parm.Add("@comment", this.queryParams.Comment);
            // This procedure takes a singular @Remark, unlike the @Remarks sent by the stock bill
            // queries.
            parm.Add("@Remark", this.queryParams.Remark);
            parm.Add("@BillType", this.queryParams.BillType);
            parm.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());
			
            using (var db = DbContextFactory.Create())
            {
                dataTable = db.QueryDataTable("Web_QuerySubcontractPlanBillIndexDraft", parm, commandType: CommandType.StoredProcedure);
            }
            return dataTable;
        }
        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
        public override string reportName()
        {
            // For example, a BillType of 5 gives the report name "5".
            return queryParams.BillType.ToString();
        }
    }
}
