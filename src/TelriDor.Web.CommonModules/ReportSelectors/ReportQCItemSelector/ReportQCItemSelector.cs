/*
 * Serves a paged picker of QC inspection items. The controller publishes page settings into
 * Context and installs a data provider that runs stored procedures. When a filter is present, the
 * provider first tries an exact match and keeps it only when it finds exactly one row. Otherwise
 * Query fetches the page and the total count from Web_SearchPQItem_Bill. SetQueryParams refreshes
 * only ParId, Filter and IsSkipExactQuery on the provider's parameters, so Type, BillType and the
 * other fields keep the values they were built with.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Newtonsoft.Json;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportQCItemSelector
{
    public class ReportQCItemSelector : ParamsPagerController<ReportQCItemSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            AddClientContext("parid", this.pageParams.ParId, true);
            Context["ShowHeaderCheckBox"] = this.pageParams.IfMult;
            Context["PagerDataSource"] = new ReportQCItemSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["CanAddEType"] = Config.LimitSetting.LIMIT_PTYPE_QC_PROJECT_ADD;
            Context["allowContextMenu"] = false;
            Context["ispic"] = pageParams.IsPic;
            Context["type"] = pageParams.Type;
        }
        /// <summary>
        /// 获取检验项目字段设置
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();
            // The context is resolved from the container here, while the provider uses its own
            // DbContextFactory; the using block disposes it before the result is serialized.
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@OperatorID", SessionManager.EID);
                sdp.Add("@IsReport", 0);
                sdp.Add("@BaseInfoType", "100");
                dt =  ctx.QueryDataTable("Web_SearchSelectorConfig", sdp);
            }

            // Newtonsoft writes the DataTable as a JSON array of row objects keyed by column name,
            // and an empty table becomes an empty array.
            return JsonConvert.SerializeObject(dt);
        }

        [Galbenia.Web.Ajax.WebMethod]
        [Galbenia.Web.Ajax.NeedSyncProxy]
        public IHashObject GetQCItemInfo()
        {
            // Builds a fresh provider from the current pageParams instead of reusing the instance
            // stored under PagerDataSource.
            var provider = new ReportQCItemSelectorDataProvider(pageParams);
            return provider.ToHashObject();
        }
    }

    [Serializable]
    public class ReportQCItemSelectorDataProvider : SelectorSpDataProviderBase<ReportQCItemSelectorPageParam>
    {
        public ReportQCItemSelectorDataProvider(ReportQCItemSelectorPageParam queryParams)
            : base(queryParams)
        {

        }

        /// <summary>
        /// Returns a table only when the filter yields exactly one row. Zero or several hits, a
        /// blank filter, or IsSkipExactQuery set to true all give null.
        /// </summary>
        protected override DataTable QueryExactly()
        {
            if(queryParams.IsSkipExactQuery)
            {
                return null;
            }
            if (queryParams.Filter.IsNotNullOrEmpty())
            {
                SqlDbParameters sdp = new SqlDbParameters();
                sdp.Add("@filter", queryParams.Filter.AsEmptyIfNull());
                sdp.Add("@Type", queryParams.Type);
                // @IfStop is fixed at 1 here and in Query, independent of the IfStop page
                // property.
                sdp.Add("@IfStop", 1);
                sdp.Add("@OperatorId", SessionManager.EID);
                using (IDbContext ctx = DbContextFactory.Create())
                {
                    DataTable dt = ctx.QueryDataTable("GP_ExactMatchInfoQuery_PQItem", sdp);
                    if (dt.Rows.Count == 1)
                    {
                        return dt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// first is the zero-based index of the first row and count is the page size. The page
        /// number is ceiling((first + 1) / count): first 20 with count 10 gives 21/10 = 2.1, so
        /// page 3, and first 0 gives page 1. count must be non-zero, because decimal division by
        /// zero throws.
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
                sdp.Add("@Type", queryParams.Type);
                sdp.Add("@IfStop", 1);
                sdp.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
                sdp.Add("@intPageSize", count);
                sdp.Add("@OperatorID", SessionManager.EID);
                // The output parameter receives the total number of matches and is readable only
                // after the procedure has run, which is why SetItemCount follows the query.
                sdp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);

                DataTable dt = ctx.QueryDataTable("Web_SearchPQItem_Bill", sdp);
                // The total is recorded first, then sumData is emptied, so DoSum returns an empty
                // summary after every page load.
                this.SetItemCount(sdp.Get<int>("@intRowCount"));
                ((IDictionary<string, object>)sumData).Clear();
                return dt;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            base.AddSummaryItems(items, sumData);
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }

        /// <summary>
        /// Null strings become empty ones. Type, BillType, IfMult and IsPic are not copied.
        /// </summary>
        public override void SetQueryParams(ReportQCItemSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
        }

    }

    [Serializable]
    public class ReportQCItemSelectorPageParam : PageBaseParams
    {
        public int IfStop { get; set; } = 1;

        public ReportQCItemSelectorPageParam()
        {
            IsSkipExactQuery = false;
        }

        public bool IsSkipExactQuery { get; set; }

        public bool IfMult { get; set; }

        public BillType BillType { get; set; }

        public string ParId { get; set; }
        public string Filter { get; set; }

        public string Mode
        {
            get
            {
                // Empty for a blank filter and FullNameOrUserCode otherwise, so a match mode is
                // sent only when there is text to match.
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

        /// <summary>
        /// 是否是GridData形式下的弹出选择
        /// </summary>
        public bool IsGrid { get; set; }

        /// <summary>
        /// 是否只含有图片的检验
        /// </summary>
        public bool IsPic { get; set; }

        public int Type { get; set; }
    }
}
