/*
 * Supplies costing log rows for the report. The constructor builds a memory data source on the
 * session connection, and the page parameters carry the employee filter and date range. Query
 * passes these, together with the session operator and SID, to the Web_CostingUserLog_List stored
 * procedure.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Costing.CostingUserLogProvider
{
    /// <summary>
    /// 数据提供者    
    /// </summary>
    [Serializable]
    public class CostingUserLogDataProvider : ReportMemoryDataSource<UserLogParam>
    {
        public CostingUserLogDataProvider(UserLogParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // When FirstShow is set, IsFirstSkipQuery is turned off; otherwise it keeps whatever
            // value the base constructor gave it.
            if (argument.FirstShow)
            {
                this.IsFirstSkipQuery = false;
            }
        }
        public override string reportName()
        {
            return "成本计算日志";
        }

        public override void SetQueryParams(UserLogParam argument)
        {
            this.queryParams = argument;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // The employee filter comes from the EID string on the params, which is separate from
            // the session operator ID sent as @OperatorId.
            parameters.Add("@ETypeID", this.queryParams.EID);
            parameters.Add("@SID", SessionManager.SID);
            // The dates are passed as the strings held in the params; they are not parsed here.
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            DataTable dt = null;
            using(var ctx = this.DbContextFactory.Create())
            {
                dt = ctx.QueryDataTable("Web_CostingUserLog_List", parameters, commandType: CommandType.StoredProcedure);
            }


            return dt;
        }
    }

    /// <summary>
    /// 查询条件对象
    /// </summary>
    [Serializable]
    public class UserLogParam : PageBaseParams
    {
        /// <summary>
        /// Query reads EID, StartDate and EndDate, and the constructor reads FirstShow.
        /// </summary>
        public string PID { get; set; }
        public int OperatorID { get; set; }
        public bool FirstShow { get; set; }
        public string EID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
