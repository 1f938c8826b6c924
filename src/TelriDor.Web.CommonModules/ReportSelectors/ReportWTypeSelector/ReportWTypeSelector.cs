/*
 * Serves a paged selector backed by Web_SearchOneW, plus an AJAX method that runs the same
 * procedure with caller-supplied paging. Initialize installs the data provider and, through
 * dealUdCaption, writes display names and enabled flags for user-defined columns into Context.
 * When a filter is present, the provider tries an exact match first and uses it only if exactly
 * one row comes back. Otherwise Query runs the paged search and records the total from an output
 * parameter.
 */
using System;
using System.Linq;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportWTypeSelector
{
    public class ReportWTypeSelector : ParamsPagerController<ReportWTypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["PagerDataSource"] = new ReportWTypeSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            // Data-view pages get no context menu; all other pages allow one.
            Context["allowContextMenu"] = !pageParams.IsDataView;
            dealUdCaption();
        }
        /// <summary>
        /// Paging is supplied by the caller here instead of through the provider. The result
        /// bundles every table the procedure returns together with the total row count.
        /// </summary>
        [WebMethod]
        public object GetWtypeTree(int EID, int pageNo, int pageSize, string parId, string filter, int IsStop)
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@ParId", parId.AsEmptyIfNull());
                sdp.Add("@Filter", filter.AsEmptyIfNull());
                // Applies the same rule as the Mode property: FullNameOrUserCode only when a
                // filter is given.
                sdp.Add("@Mode", string.IsNullOrEmpty(filter) ? "" : "FullNameOrUserCode");
                // BillType and SID are fixed at 0 and Include at 1 here, while the provider takes
                // these values from the page parameters.
                sdp.Add("@BillType", 0);
                sdp.Add("@SID", 0);
                sdp.Add("@intPageNo", pageNo);
                sdp.Add("@intPageSize", pageSize);
                sdp.Add("@OperatorID", SessionManager.EID);
                sdp.Add("@Include", 1);
                sdp.Add("@IsStop", IsStop);
                sdp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

                DataTable[] retTable = ctx.ExecuteProcedureEx("Web_SearchOneW", sdp);

                int intRowCount = sdp.Get<int>("@intRowCount");
                return new { Data = retTable, Total = intRowCount };
            }
        }
        #region 处理自定义列
        /// <summary>
        /// Reads user-defined column settings for config module 410. If there are none, it falls
        /// back to the display-name table for column ids 1000 to 1049, with IsUsed forced to 0.
        /// </summary>
        private void dealUdCaption()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var ret = dbContext.Select("select ColumnID,DisplayName,IsUsed from Sys_Column_UserDefine where ConfigModuleID = '410'", null);
                if (ret == null || ret.Count == 0)
                {
                    ret = dbContext.Select(@" SELECT t1.ColumnID,t1.DisplayName,0 IsUsed
FROM Sys_Column_UserDefineDisplayName t1

     where ColumnID >= 1000 AND ColumnID <= 1049");
                }
                // Each row yields two Context keys: ColumnID 1003 gives ud1003 with its display
                // name and ud1003Config with its IsUsed flag. Rows with an empty column id are
                // skipped.
                foreach (IHashObject ho in ret)
                {
                    string columnId = ho.GetValue<string>("columnid", "");
                    if (!string.IsNullOrEmpty(columnId))
                    {
                        Context["ud" + columnId] = ho.GetValue<string>("displayname", "");
                        Context["ud" + columnId + "Config"] = ho.GetValue<bool>("isused", false);
                    }
                }
            }
        }
        #endregion
    }

    [Serializable]
    public class ReportWTypeSelectorDataProvider : SelectorSpDataProviderBase<ReportWTypeSelectorPageParam>
    {
        public ReportWTypeSelectorDataProvider(ReportWTypeSelectorPageParam queryParams)
            : base(queryParams)
        {

        }

        /// <summary>
        /// Exact match with Flag 32 and the stop flag. It returns the table only for a single hit
        /// and null for none, several, or a blank filter. There is no skip switch here.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@Flag", 32);
                sdp.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                sdp.Add("@OperatorId", SessionManager.EID);
                sdp.Add("@showStopk", queryParams.IfStop);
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

        /// <summary>
        /// The page number is ceiling((first + 1) / count): first 10 with count 5 gives 11/5 = 2.2,
        /// so page 3. Include is 1 unless changed after construction.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            using (IDbContext ctx = DbContextFactory.Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
                sdp.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
                sdp.Add("@Mode", queryParams.Mode);
                sdp.Add("@BillType", queryParams.BillType);
                sdp.Add("@SID", queryParams.SID);
                sdp.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
                sdp.Add("@intPageSize", count);

                sdp.Add("@OperatorID", SessionManager.EID);
                sdp.Add("@Include", queryParams.Include);
                sdp.Add("@IsStop", queryParams.IfStop);

                sdp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

                DataTable dt = ctx.QueryDataTable("Web_SearchOneW", sdp);
                // The output count is read after the call and handed to SetItemCount as the pager
                // total.
                this.SetItemCount(sdp.Get<int>("@intRowCount"));

                return dt;
            }
        }
        /// <summary>
        /// Only ParId, Filter and IfStop are refreshed; BillType, SID, Include and the other flags
        /// keep their existing values.
        /// </summary>
        public override void SetQueryParams(ReportWTypeSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IfStop = queryParams.IfStop;
        }

    }
    [Serializable]
    public class ReportWTypeSelectorPageParam : PageBaseParams
    {
        public ReportWTypeSelectorPageParam()
        {
            Include = 1;
        }
        /// <summary>
        /// Initialize reads IfMult, not this property, for the header check box.
        /// </summary>
        public bool IsMult { get; set; }
        public BillType BillType { get; set; }
        public int SID { get; set; }
        public int Include { get; set; }
        public string ParId { get; set; }
        public bool IfMult { get; set; }
        public bool IfSelParid { get; set; }
        public string Filter { get; set; }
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


        public bool IfStop { get; set; }

        public bool IsDataView { get; set; }
    }
}
