/*
 * Fetches one page of rows from Web_SearchPtypeBomVersion for a given product and filter, scoped
 * to the session's employee. It returns those rows together with the total row count that the
 * procedure reports. It is the paged counterpart of BomVersionColumnService and calls the same
 * procedure.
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
    public  class BomVersionDropDownService : DropDownService
    {
        [WebMethod(Filter = "")]
        public ReturnObj QueryData(BomVersionDropDownPageParam queryParams, int first, int count)
        {
            SqlDbParameters sqlParameters = new SqlDbParameters();
            // The caller's first and count go straight into intPageNo and intPageSize, so the
            // procedure alone decides how they map onto rows.
            sqlParameters.Add("intPageNo", first);
            sqlParameters.Add("intPageSize", count);
            sqlParameters.Add("@pid", queryParams.Pid);
            // EID always comes from the session, so a client cannot query as another employee
            // through the request body.
            sqlParameters.Add("@eid", SessionManager.EID);
            sqlParameters.Add("@filter", queryParams.Filter.AsEmptyIfNull());
            sqlParameters.Add("@DropDownInfoQuery", queryParams.DropDownInfoQuery);
            sqlParameters.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

            using (var sqlDb = DbContextFactory.Create()) 
            {
                var dt = sqlDb.QueryDataTable("Web_SearchPtypeBomVersion", sqlParameters, null, null, System.Data.CommandType.StoredProcedure, true);

                // The output parameter @intRowCount can only be read after QueryDataTable has run
                // the procedure. With a filter matching 250 rows and count = 20, dt holds at most
                // 20 rows while RowCount is whatever total the procedure writes, for example 250.
                return new ReturnObj() { dt = dt, RowCount = sqlParameters.Get<int>("@intRowCount") };
            }

        }

    }
    public class BomVersionDropDownPageParam 
    {
        public int Pid { get; set; }  //产品Id
        public string Filter { get; set; }   //过滤字段条件
        public int OperatorId { get; set; } //当前登录人ID
        public bool DropDownInfoQuery { get; set; } //下拉控件查询前N条数据
    }
}
