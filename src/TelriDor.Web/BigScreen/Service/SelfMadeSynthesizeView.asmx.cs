/*
 * Serves bar-chart data for a combined view: Bar_QueryData copies the request's date range and the
 * Pids, Wids and Eids strings, plus the session operator, into stored-procedure parameters, opens
 * a context from the resolved factory, and returns the procedure's tables.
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
    public class SelfMadeSynthesizeViewService : WebService
    {

        /// <summary>
        /// Resolved from the IoC container on every access rather than kept in a field.
        /// </summary>
        protected IDbContextFactory DbContextFactory
        {
            get
            {
                return IocInstance.Resolve<IDbContextFactory>();
            }
        }

        [WebMethod]
        public DataTable[] Bar_QueryData(SelfMadeSynthesizeViewPageParam queryParams)
        {
            SqlDbParameters parm = new SqlDbParameters();
            // Filtered by the current session operator, like the progress query.
            parm.Add("@OperatorID", SessionManager.EID);
            // The dates stay strings and are not parsed here, so any format checking is left to
            // the procedure.
            parm.Add("@StartDate", queryParams.StartDate);
            parm.Add("@EndDate", queryParams.EndDate);
            parm.Add("@Pids", queryParams.Pids);
            parm.Add("@Wids", queryParams.Wids);
            parm.Add("@Eids", queryParams.Eids);
            
            DataTable[] result = null;

            // The context is disposed when this block ends, so the result is assigned inside it
            // and returned after.
            using (var context = DbContextFactory.Create())
            {
                // The procedure can return several result sets, one DataTable for each, in the
                // order it returns them.
                result = context.ExecuteProcedureEx("Web_SearchSelfMadesSnthesizeView", parm);

            }

            return result;
        }

    }

    [Serializable]
    public class SelfMadeSynthesizeViewPageParam
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Pids { get; set; }
        public string Eids { get; set; }
        public string Wids { get; set; }

    }

}
