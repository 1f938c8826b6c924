/*
 * Serves a paged work-group selector over Web_SearchWork, plus a helper that returns the highest
 * existing user code under a parent. Initialize installs the data provider. The provider tries an
 * exact match with Flag 40 on the trimmed filter and keeps it only for a single row; otherwise
 * Query fetches the page and records the total from an output parameter. A separate AJAX method
 * runs the same procedure with caller-supplied paging.
 */
using System;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportWorkGroup
{
    public class WorkGroupSelector : ParamsPagerController<WorkGroupSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new WorkGroupSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;

            // ADD comes from the limit setting rather than from the page parameters.
            Context["ADD"] = Config.LimitSetting.LIMIT_WORKGROUP_BASE_ADD;
        }

        /// <summary>
        /// 获取班组最大编码
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Sorting UserCode descending and taking the top row gives the largest code under the
            // parent. The parent id is bound as a parameter.
            string sql = "select top 1 UserCode from Bas_WorkGroup where ParId=@partypeId order by UserCode desc";
            SqlDbParameters sdp = new SqlDbParameters();
            sdp.Add("@partypeId", partypeId);
            string retUser = "";
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                retUser = ctx.ExecuteScalar<string>(sql, sdp);
            }
            // A null result is returned as an empty string.
            return retUser == null ? "" : retUser;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public object GetWorkGroupTree(int EID, int pageNo, int pageSize, string parId, string filter, int IsStop)
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                // parId and filter are passed through unchanged here, without the empty-string and
                // trim handling that the provider applies.
                sdp.Add("@ParId", parId);
                sdp.Add("@Filter", filter);
                // flag 1 and an empty iniids match the provider's Query call.
                sdp.Add("@flag", 1);
                sdp.Add("@iniids", "");
                sdp.Add("@intPageNo", pageNo);
                sdp.Add("@intPageSize", pageSize);
                sdp.Add("@IsStop", IsStop);
                sdp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                DataTable[] retTable = ctx.ExecuteProcedureEx("Web_SearchWork", sdp);

                int intRowCount = sdp.Get<int>("@intRowCount");
                return new { Data = retTable, Total = intRowCount };
            }
        }
    }
    [Serializable]
    public class WorkGroupSelectorDataProvider : SelectorSpDataProviderBase<WorkGroupSelectorPageParam>
    {
        public WorkGroupSelectorDataProvider(WorkGroupSelectorPageParam queryParams)
            : base(queryParams)
        {

        }

        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@Flag", 40);
                sdp.Add("@filter", queryParams.Filter.AsEmptyIfNull().Trim());
                sdp.Add("@OperatorId", SessionManager.EID);
                using (IDbContext ctx = DbContextFactory.Create())
                {
                    DataTable dt = ctx.QueryDataTable("GP_ExactMatchInfoQuery", sdp);
                    if (dt.Rows.Count == 1)
                    {
                        return dt;
                    }
                }
            }
            return null;
        }

        protected override DataTable Query(int first, int count)
        {
            using (IDbContext ctx = DbContextFactory.Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
                sdp.Add("@Filter", queryParams.Filter.AsEmptyIfNull().Trim());
                sdp.Add("@flag", 1);
                sdp.Add("@iniids", "");
                // The page number is ceiling((first + 1) / count): first 0 with count 5 gives page
                // 1, and first 5 gives 6/5 = 1.2, so page 2. count must be non-zero.
                sdp.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
                sdp.Add("@intPageSize", count);
                sdp.Add("@IsStop", queryParams.IfStop);

                sdp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

                DataTable dt = ctx.QueryDataTable("Web_SearchWork", sdp);
                // The total comes from the output parameter and is read only after the call
                // completes.
                this.SetItemCount(sdp.Get<int>("@intRowCount"));

                return dt;
            }
        }
        /// <summary>
        /// Copies the parent id, the trimmed filter and the stop flag; IfMult and IfSelParid keep
        /// their values.
        /// </summary>
        public override void SetQueryParams(WorkGroupSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull().Trim();
            this.queryParams.IfStop = queryParams.IfStop;
        }
    }


    [Serializable]
    public class WorkGroupSelectorPageParam : PageBaseParams
    {
        public string ParId { get; set; }
        public bool IfMult { get; set; }
        public bool IfSelParid { get; set; }
        public string Filter { get; set; }

        public int IfStop { get; set; }
    }
}
