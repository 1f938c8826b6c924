/*
 * Serves a paged report picker whose rows come from Web_Report_SearchOneS. The controller
 * publishes pager settings and installs the data provider. The provider has no exact-match step,
 * so every request goes straight to the paged query, which sends page number, size, filter, match
 * mode, operator and CheckLimit, then reads the total count from an output parameter.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportStypeSelector
{
    public class ReportStypeSelector : ParamsPagerController<ReportStypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["PagerNumericButtonCount"] = 10;
            Context["ShowHeaderCheckBox"] = this.pageParams.IfMult;
            Context["PagerDataSource"] = new ReportStypeSelectorDataProvider(pageParams);
        }
    }

    [Serializable]
    class ReportStypeSelectorDataProvider : SelectorSpDataProviderBase<ReportStypeSelectorPageParam>
    {
        public ReportStypeSelectorDataProvider(ReportStypeSelectorPageParam queryParams)
            : base(queryParams)
        {

        }

        /// <summary>
        /// The page number is ceiling((first + 1) / count): first 30 with count 10 gives 3.1, so
        /// page 4. The parameters are built before the context opens, but the output count is read
        /// only after the call.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters sdp = new SqlDbParameters();
            sdp.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            sdp.Add("@intPageSize", count);
            sdp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

            sdp.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
            sdp.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            sdp.Add("@Mode", queryParams.Mode);
            // The operator id was captured when the parameter object was constructed, not at query
            // time, and CheckLimit stays 0 unless set.
            sdp.Add("@OperatorId", queryParams.OperatorId);
            sdp.Add("@CheckLimit", queryParams.CheckLimit);

            using (IDbContext ctx = DbContextFactory.Create())
            {
                DataTable dt = ctx.QueryDataTable("Web_Report_SearchOneS",sdp);
                this.SetItemCount(sdp.Get<int>("@intRowCount"));
                return dt;
            }
        }
        /// <summary>
        /// Copies ParId and Filter as received, nulls included; Query later turns nulls into empty
        /// strings. OperatorId and CheckLimit are left as they were.
        /// </summary>
        public override void SetQueryParams(ReportStypeSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId;
            this.queryParams.Filter = queryParams.Filter;
        }
    }

    [Serializable]
    public class ReportStypeSelectorPageParam : PageBaseParams
    {
        public ReportStypeSelectorPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public string ParId { get; set; }
        public string Filter { get; set; }

        public int OperatorId { get; set; }
        public int CheckLimit { get; set; }

        public bool IfMult { get; set; }
        public string Mode
        {
            get
            {
                if (!Filter.IsNotNullOrEmpty())
                {
                    return String.Empty;
                }
                else
                {
                    return "FullNameOrUserCode";
                }

            }
        }
    }
}
