/*
 * Defines the query parameters and data source for a paged list of attachment upload and download
 * log entries. The BaseUpFileLog controller initializes its base first, then registers a
 * BaseUpFileLogProvider built from its page parameters under the context key UpFileLogSource. The
 * provider's Query turns those parameters, plus the current session's EID, into arguments for the
 * WEB_BaseUpFileLog stored procedure and returns its result as a DataTable. SetQueryParams swaps
 * in new filters before a later query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using Galbenia.Web;
using Galbenia.Web.Validation.Validators;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.BaseInfoFiles
{
    [Serializable]
    public class BillUpFilePageParam : PageBaseParams
    {
        public int BaseType { get; set; }
        public string Guid { get; set; }
        /// <summary>
        /// BaseID starts as "-1" rather than null, so an unset instance still carries a value.
        /// </summary>
        public string BaseID { get; set; } = "-1";
    }

    public class BaseUpFileLog : ParamsPagerController<BaseUpFileLogPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The provider keeps a reference to pageParams, so it queries with whatever filters
            // the controller holds at this point.
            Context["UpFileLogSource"] = new BaseUpFileLogProvider(pageParams);
        }
    }
    /// <summary>档案文件上传日志分页查询参数</summary>
    [Serializable]
    public class BaseUpFileLogPageParam : PageBaseParams
    {
        public string EId { get; set; }
        public string FileUpEtypeID { get; set; }
        public string BaseId { get; set; }
        public string Guid { get; set; }
        public int BaseType { get; set; }
        /// <summary>
        /// Unless a caller overrides them, the date range runs from the system start date up to the
        /// moment the object is built. EndDate comes from DateTime.Now.ToString(), so its text
        /// follows the current culture's date format.
        /// </summary>
        public string StartDate { get; set; } = StypeMonthProcSetting.SysStartDate;
        public string EndDate { get; set; } = DateTime.Now.ToString();
    }
    /// <summary>文件上传日志分页查询数据源</summary>
    [Serializable]
    public class BaseUpFileLogProvider : MemoryDataProviderBase<BaseUpFileLogPageParam>
    {
        public BaseUpFileLogProvider(BaseUpFileLogPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = false;
        }
        protected override DataTable Query()
        {
            var _params = new SqlDbParameters();
            // The operator comes from the session, not from the page parameters, so a client
            // cannot set it.
            _params.Add("@OperatorID", SessionManager.EID);
            _params.Add("@startdate", queryParams.StartDate);
            _params.Add("@EndDate", queryParams.EndDate);
            _params.Add("@EId", queryParams.EId);
            _params.Add("@FileUpEtypeID",queryParams.FileUpEtypeID );
            _params.Add("@baseid", queryParams.BaseId );
            _params.Add("@guid", queryParams.Guid);
            _params.Add("@basetype", queryParams.BaseType);
            // The context is disposed as soon as the table is returned, so the DataTable is the
            // only thing that outlives this call.
            using (var dbContext = DbContextFactory.Create())
            {
                return dbContext.QueryDataTable(
                    "WEB_BaseUpFileLog",
                    _params,
                    commandType: CommandType.StoredProcedure);
            }
        }
        public override void SetQueryParams(BaseUpFileLogPageParam queryParams)
        {
            // Only the stored reference is replaced, and the next Query call reads the new values.
            this.queryParams = queryParams;
        }
    }
}
