/*
 * Runs the Web_SearchPtypeBomVersion stored procedure for the session's employee in multi-search
 * mode and returns all matching rows as one DataTable. It fixes the paging so that a single page
 * holds the whole result, and it takes the text filter from the caller.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using System;
using System.Data;
using System.Data.Common;
using static System.Net.Mime.MediaTypeNames;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Caches;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    public class BomVersionColumnService : DropDownService
    {
        [WebMethod(Filter = "")]
        public DataTable QueryMulExactly(BomVersionColumnPageParam queryParams)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@eid", SessionManager.EID);
            sqlParameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
            // The flag mulSearch = 1 and @pid = 0 are fixed here, unlike the drop-down service,
            // which passes a real product id and no mulSearch flag.
            sqlParameters.Add("mulSearch", 1);
            sqlParameters.Add("@pid",0);
            sqlParameters.Add("intPageNo", 1);
            // Page 1 with a page size of 999999999 makes one page large enough that the procedure
            // returns every matching row.
            sqlParameters.Add("intPageSize", 999999999);
            sqlParameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            using (var sqlDb = DbContextFactory.Create())
            {
                var dt = sqlDb.QueryDataTable("Web_SearchPtypeBomVersion", sqlParameters, null, null, System.Data.CommandType.StoredProcedure, true);

                return dt;
            }

        }
    }

    public class BomVersionColumnPageParam 
    {
        /// <summary>
        /// A null Filter reaches the procedure as an empty string through AsEmptyIfNull.
        /// </summary>
        public string Filter { get; set; }   //过滤字段条件
        public int OperatorId { get; set; } //当前登录人ID
    }
}
