/*
 * Parameters and paged data source for the Btype report selector. The parameter class fills Sid
 * and OperatorId from the current user when constructed and derives ChrBTypeLx and Mode from raw
 * values. Query sends one page to Web_Report_SearchOneB and takes the total from its intRowCount
 * output; QueryExactly looks for a single exact match on the filter through
 * GP_ExactMatchInfoQuery. SetQueryParams updates only the filter, department, stop and
 * parent-selection values between requests.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System.Data;
using System.Web;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBtypeSelector
{
    [Serializable]
	public class ReportBtypeSelectorPageParam : PageBaseParams
    {
        public ReportBtypeSelectorPageParam()
        {
            // Sid and OperatorId start from the signed-in user, so a freshly built instance is
            // already scoped to that user; later assignment can still override them.
            this.Sid = Web.Config.UserInfoSetting.SID;
            this.OperatorId = SessionManager.EID;
        }
        public string IsOutsourcing { get; set; } = "";
        public int CheckLimit { set; get; }
        /// <summary>
        /// 是否多选 IfMult
        /// </summary>
        public bool IfMult { get; set; }
        public bool IsPic { get; set; }
		/// <summary>
		/// 按货源地 sid
		/// </summary>
		public int Sid { get; set; }
		/// <summary>
		/// 按目的地 cid
		/// </summary>
		public int Cid { get; set; }
		/// <summary>
		/// 是否承运商 IsCarrier
		/// </summary>
		public int IsCarrier { get; set; }
        /// <summary>
        /// 客户类别 BTypeLx
        /// </summary>
        public string BTypeLx { get; set; }
        /// <summary>
        /// Type code actually sent to queries. IsOutsourcing "1" always yields "2"; otherwise
        /// BTypeLx "1" or "2" becomes "3" when BtypeAll is on, and any other case returns BTypeLx
        /// unchanged, null included. Example: BTypeLx "1", BtypeAll on, IsOutsourcing "" gives "3".
        /// </summary>
        public string ChrBTypeLx
        {
            get
            {
                if (IsOutsourcing == "1")
                {
                    return "2";
                }
                if (BTypeLx == "1" || BTypeLx=="2")
                {
                    if (UserConfigSetting.BtypeAll)
                    {
                        return "3";
                    }
                }
                return BTypeLx;
            }
        }

        /// <summary>
        /// 组织ID操作员编号 OperatorId
        /// </summary>
        public int OperatorId { get; set; }
        
        /// <summary>
        /// 过滤Filter
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 部门Id ParId
        /// </summary>
        public string ParId { get; set; }
        /// <summary>
        /// 是否停用 IfStop
        /// </summary>
        public int IfStop { get; set; }
        /// <summary>
        /// 是否选Parid IfSelParid
        /// </summary>
        public bool IfSelParid { get; set; }

        public string Mode
        {
            get
            {
                // Mode is "FullNameOrUserCode" only when Filter has text; an empty or null Filter
                // sends an empty mode.
                return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty;
            }
        }
        
        /// <summary>
        /// 只获取表格显示字段用 IsGridColumn
        /// </summary>
        public bool IsGridColumn { get; set; }
	}
    
    /// <summary>
	/// ReportBtypeSelectorDataProvider 重写数据请求接口
	/// </summary>
	[Serializable]
	public class ReportBtypeSelectorDataProvider : SelectorSpDataProviderBase<ReportBtypeSelectorPageParam>
    {
        public ReportBtypeSelectorDataProvider(ReportBtypeSelectorPageParam queryParams)
            : base(queryParams)
        {
        }
        
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@ParID", queryParams.ParId.AsEmptyIfNull());
            param.Add("@ChrBTypeLx", queryParams.ChrBTypeLx.AsEmptyIfNull());
            // Filter is passed as is and may be null, unlike ParId and ChrBTypeLx, which are
            // turned into empty strings.
            param.Add("@Filter", queryParams.Filter);
            param.Add("@Mode", queryParams.Mode); 
            param.Add("@OperatorID", queryParams.OperatorId);
            param.Add("@SID", queryParams.Sid); 
            param.Add("@Cid", queryParams.Cid); 
            param.Add("@IsCarrier", queryParams.IsCarrier);
            param.Add("@IsStop", queryParams.IfStop);

            // 1-based page: first 0 with count 20 gives ceiling(1/20) = 1, first 40 gives
            // ceiling(41/20) = 3. A count of zero throws on the decimal division.
            param.Add("@intPageNo", Math.Ceiling((first + 1M) / count));
            param.Add("@intPageSize", count);
            param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@IsOutsourcing", queryParams.IsOutsourcing);
            DataTable dt = null;
            using (IDbContext db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_Report_SearchOneB", param, null, null);
                // Read inside the using block after the query so the pager gets the total matches,
                // not this page's row count.
                this.SetItemCount(param.Get<int>("@intRowCount"));
            }
            return dt;
        }

        protected override DataTable QueryExactly()
        {
            // An empty filter skips the lookup and returns null, the same result as when the match
            // count is not exactly one.
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                // Flag 2 is the default; derived type "1" gives 21 and "2" gives 22, so an
                // outsourcing request, which derives "2", uses 22, while "3" keeps 2.
                int flag = 2;
                if (queryParams.ChrBTypeLx == "1")
                {
                    flag = 21;
                }
                else if (queryParams.ChrBTypeLx == "2")
                {
                    flag = 22;
                }
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Flag", flag);
                param.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                // OperatorId here comes from the session rather than from queryParams.OperatorId.
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@delete", queryParams.IfStop);
                param.Add("@IsOutsourcing", queryParams.IsOutsourcing);

                DataTable dt = null;
                using (IDbContext db = this.DbContextFactory.Create())
                {
                    dt = db.QueryDataTable("GP_ExactMatchInfoQuery", param, null, null);
                }
                // Only a single matching row counts as an exact hit; zero or several rows fall
                // through to null.
                if (dt.Rows.Count == 1)
                {
                    return dt;
                }
            }
            return null;
        }
        /// <summary>
        /// Only these four values change on later requests; Sid, Cid, BTypeLx, IsOutsourcing and
        /// the rest keep their constructed values. Filter and ParId are turned from null to empty.
        /// </summary>
        public override void SetQueryParams(ReportBtypeSelectorPageParam queryParams)
        {
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.IfStop = queryParams.IfStop;
            this.queryParams.IfSelParid = queryParams.IfSelParid;
        }
    }
}
