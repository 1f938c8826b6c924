/*
 * Returns the self-made plan schedule for the big screen by calling the stored procedure
 * Web_SearchSelfMadePlanSchedule. The client sends date ranges and list filters in
 * SelfMadePlanSchedulePageParam, and the service adds the operator's EID from the session. The
 * procedure's result comes back as a DataTable.
 */
using System;
using System.Web;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Newtonsoft.Json;

namespace TelriDor.Web.BigScreen.Service
{
    public class SelfMadePlanScheduleService : WebService
    {

        protected IDbContextFactory DbContextFactory
        {
            get
            {
                return IocInstance.Resolve<IDbContextFactory>();
            }
        }

        [WebMethod]
        public DataTable QueryData(SelfMadePlanSchedulePageParam queryParams)
        {
            SqlDbParameters parm = new SqlDbParameters();
            // The operator is taken from the session, not from the posted parameters, so a client
            // cannot choose whose data the procedure sees.
            parm.Add("@OperatorID", SessionManager.EID);
            // Dates and filters are passed on as the strings the client sent, and parsing them is
            // left to the stored procedure.
            parm.Add("@QueryStartDate", queryParams.QueryStartDate);
            parm.Add("@QueryEndDate", queryParams.QueryEndDate);
            parm.Add("@WorkStartDate", queryParams.WorkStartDate);
            parm.Add("@WorkEndDate", queryParams.WorkEndDate);
            parm.Add("@BillTypes", queryParams.BillTypes);
            parm.Add("@Pids", queryParams.Pids);
            parm.Add("@Eids", queryParams.Eids);
            parm.Add("@Wids", queryParams.Wids);

            DataTable result = null;

            using (var context = DbContextFactory.Create())
            {
                // The context is disposed when the using block ends, but the filled DataTable
                // stays usable after that.
                result = context.QueryDataTable("Web_SearchSelfMadePlanSchedule", parm, commandType: CommandType.StoredProcedure);

            }

            return result;
        }

     

    }


    [Serializable]
    public class SelfMadePlanSchedulePageParam
    {
        public    string QueryStartDate { get; set; }
        public    string QueryEndDate { get; set; }

        public    string WorkStartDate { get; set; }
        public    string WorkEndDate { get; set; }

        /// <summary>
        /// Bill types and the three ID filters each arrive as a single string, in whatever list
        /// format the procedure expects.
        /// </summary>
        public    string BillTypes { get; set; }
        public    string Pids { get; set; }
        public    string Eids { get; set; }
        public    string Wids { get; set; }
    } 
}
