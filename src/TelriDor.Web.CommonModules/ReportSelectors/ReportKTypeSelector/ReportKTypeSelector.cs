/*
 * Controller and paged data provider for the report K-type selector. Initialize passes parid to
 * the client and registers the provider and pager settings. The two web methods serve client-side
 * calls: GetKtypeTree pages Web_SearchOneK and returns every result table together with the output
 * row count, and GetGridColumnConfig returns the selector column configuration as JSON. The
 * provider runs the same procedure from the pager's row offset, looks up single exact matches
 * through GP_ExactMatchInfoQuery, and on SetQueryParams refreshes only ParId, Filter and IfStop.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

using Newtonsoft.Json;

using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportKTypeSelector
{
    public class ReportKTypeSelector : ParamsPagerController<ReportKTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            AddClientContext("parid", pageParams.ParId, true);
            Context["PagerDataSource"] = new ReportKTypeSelectorDataProvider(pageParams);
            // The pager shows at most five numeric page buttons.
            Context["PagerNumericButtonCount"] = 5;
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["CanAddKType"] = false;
            Context["showstop"] = pageParams.ShowStop;
        }

        [WebMethod]
        public object GetKtypeTree(int EID, int pageNo, int pageSize, string parId, string filter, int IsStop)
        {
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters()
                    .Add("@ParId", parId.AsEmptyIfNull())
                    .Add("@Filter", filter.AsEmptyIfNull())
                    .Add("@Mode", string.IsNullOrEmpty(filter) ? "" : "FullNameOrUserCode")
                    .Add("@BillType", 0)
                    .Add("@SID", 0)
                    .Add("@intPageNo", pageNo)
                    .Add("@intPageSize", pageSize)
                    .Add("@OperatorID", SessionManager.EID)
                    .Add("@Include", 1)
                    .Add("@IsStop", IsStop)
                    .Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                DataTable[] dts = dbcontext.ExecuteProcedureEx("Web_SearchOneK", parameters);
                // The output parameter is read after the procedure has run and holds the total row
                // count the client uses for paging.
                var count = parameters.Get<int>("@intRowCount");
                return new { dataSource = dts, recordCount = count };
            }
        }
        
         [WebMethod]
         public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters()
                    .Add("@OperatorID", SessionManager.EID)  
                    .Add("@IsReport", 1)
                    .Add("@BaseInfoType", 5);
                dt = dbcontext.QueryDataTable("Web_SearchSelectorConfig", parameters);
            }
            return JsonConvert.SerializeObject(dt);
        }
    }
    [System.SerializableAttribute]
    public class ReportKTypeSelectorDataProvider : SelectorSpDataProviderBase<ReportKTypeSelectorPageParam>
    {
        public ReportKTypeSelectorDataProvider(ReportKTypeSelectorPageParam queryParams)
            : base(queryParams) { }

        /// <summary>
        /// Runs only for a non-empty filter, calling GP_ExactMatchInfoQuery with Flag 4 and
        /// showStopk 1. The procedure's own comment marks showStopk as the switch that includes
        /// deleted entries.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters parameters = new SqlDbParameters()
                    .Add("@Flag", 4)
                    .Add("@filter", queryParams.Filter.AsEmptyIfNull())
                    .Add("@OperatorId", SessionManager.EID)
                    .Add("@showStopk",1) //是否包含了删除
                    .Add("@IsLimit", queryParams.IsLimit);
                DataTable dt = null;
                using (var dbcontext = DbContextFactory.Create())
                {
                     dt = dbcontext.QueryDataTable("GP_ExactMatchInfoQuery", parameters);
                }
                // A single row is returned as the exact match; zero rows or several rows give
                // null.
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }

        /// <summary>
        /// first is a zero-based row offset and is turned into a one-based page with
        /// Math.Ceiling((first + 1) / count). For first=20 and count=10 this gives 2.1, rounded up
        /// to page 3, which covers rows 21–30; first=0 gives page 1. count must be positive,
        /// because zero makes the decimal division throw DivideByZeroException.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters()
                .Add("@ParId", queryParams.ParId.AsEmptyIfNull())
                .Add("@Filter", queryParams.Filter.AsEmptyIfNull())
                .Add("@Mode", queryParams.Mode)
                .Add("@BillType", queryParams.BillType)
                .Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count))//页码
                .Add("@intPageSize", count)//每页显示的行数
                .Add("@OperatorID", SessionManager.EID)
                .Add("@IsStop", queryParams.IfStop)
                .Add("@Include", queryParams.Include)
                .Add("@IsLimit", queryParams.IsLimit)
                .Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            DataTable dt = null;
            using (var dbcontext = base.DbContextFactory.Create())
            {
                dt = dbcontext.QueryDataTable("Web_SearchOneK", parameters, commandType: System.Data.CommandType.StoredProcedure);
                // The total row count is read from the output parameter while the context is still
                // open and is handed to the pager through SetItemCount.
                SetItemCount(parameters.Get<int>("@intRowCount"));
            }
            return dt;
        }

        /// <summary>
        /// Nulls become empty strings for ParId and Filter. All other parameter values keep what
        /// the provider was constructed with.
        /// </summary>
        public override void SetQueryParams(ReportKTypeSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IfStop = queryParams.IfStop;
        }
    }
}
