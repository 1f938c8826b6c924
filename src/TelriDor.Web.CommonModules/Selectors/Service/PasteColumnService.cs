/*
 * Runs exact-match lookups for pasted values through GP_ExactMatchInfoQuery, driven by
 * PasteSelectorPageParams. KtypeDto is a small warehouse id/name shape marked for lower-case keys.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using TelriDor.Web.Core;
using System.Data;
using System.Data.Common;

using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class PasteColumnService : WebService
    {
        /// <summary>
        /// Resolves a new factory reference on each access of the property.
        /// </summary>
        protected IDbContextFactory DbContextFactory => IocInstance.Resolve<IDbContextFactory>("");

        [WebMethod]
        public DataTable QueryMulExactly(PasteSelectorPageParams queryParams)
        {
            // Returns null in two cases: when the caller asks to skip the exact query, and when
            // Filter is empty. In both cases no database call is made.
            if (queryParams.IsSkipExactQuery)
            {
                return null;
            }
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@Flag", queryParams.Flag);
                // A blank Mode falls back to "fullname". @mulSearch is always 1 and @showStopk is
                // always 0.
                parameters.Add("@chvMode", string.IsNullOrWhiteSpace(queryParams.Mode) ? "fullname" : queryParams.Mode);
                parameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@delete", queryParams.IfDelete);
                parameters.Add("@mulSearch", 1);
                parameters.Add("@BillType", queryParams.BillType);
                parameters.Add("@IsOutsourcing", queryParams.IsOutsourcing);
                parameters.Add("@showStopk", 0);
                using (var wCon = DbContextFactory.Create())
                {
                    return wCon.QueryDataTable("GP_ExactMatchInfoQuery", parameters);
                }
            }
            return null;
        }
    }
    /// <summary>
    /// 仓库Dto实体
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class KtypeDto
    {
        /// <summary>
        /// KID defaults to 0.
        /// </summary>
        public long KID = 0;
        public string FullName;
    }
}
