/*
 * BOM version selector page. Initialize puts a paged BomVersionSelectorDataProvider, the add
 * permission and the multi-select flags into the context. Web methods return the highest BomCode
 * and one page of BOM versions. Both paths call Web_SearchPtypeBomVersion with the filter, product
 * id, operator and page values. BomVersionSelectorPageParam carries the product id, filter and
 * flags.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Net.Http;
using Newtonsoft.Json;
using TelriDor.Web.Models;
using NPOI.Util;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class BomVersionSelector : ParamsPagerController<BomVersionSelectorPageParam>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Number of numeric pager buttons, set alongside the BOM add permission.
            Context["PagerNumericButtonCount"] = 5;
            Context["canAddBom"] = TelriDor.Web.Config.LimitSetting.LIMIT_BOM_BASE_ADD;
            Context["PagerDataSource"] = new BomVersionSelectorDataProvider(this.pageParams);
            Context["ShowHeaderCheckBox"] = this.pageParams.IfMult;
            Context["ifmult"] = this.pageParams.IfMult;
        }

        #region 获取通用方案编码
        /// <summary>
        /// 获取通用方案编码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode()
        {
            // Reads the highest BomCode across all rows of Bas_BomIndex by string order, and
            // returns an empty string when the table has none.
            var sql = $"select top 1 BomCode from Bas_BomIndex order by BomCode desc";
            string result = "";
            using (var wCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                result = wCon.ExecuteScalar<string>(sql);
            }
            if (result != null)
                return result;
            return "";

        }
        #endregion

        #region 获取BOM版本列表
        /// <summary>
        /// 获取BOM版本列表
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBomVersionList(int pageNo, int pageSize, string pageParams)
        {
            try
            {
                // pageParams arrives as a JSON string. A null Filter is sent as an empty string.
                var param = JsonConvert.DeserializeObject<BomVersionSelectorPageParam>(pageParams);
                var parameters = new SqlDbParameters();
                parameters.Add("@Filter", param.Filter.AsEmptyIfNull());
                parameters.Add("@PID", param.Pid);
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@intPageNo", pageNo);
                parameters.Add("@intPageSize", pageSize);
                // @intRowCount is declared as an output parameter, but the method reports
                // dt.Rows.Count, which is the number of rows on this page, not the total.
                parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                using (var wCon = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var dt = wCon.QueryDataTable("Web_SearchPtypeBomVersion", parameters);
                    return new { rows = dt, results = dt.Rows.Count };
                }
            }
            catch (Exception e)
            {
                return e;

            }
        }
        #endregion
    }

    #region BomVersionSelectorDataProvider
    [Serializable]
    public class BomVersionSelectorDataProvider : ReportSpDataSource<BomVersionSelectorPageParam>
    {
        public BomVersionSelectorDataProvider(BomVersionSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        { }

        /// <summary>
        /// Converts the zero-based first row into a one-based page number. Example: first 20 and
        /// count 10 give ceil(21/10) = 3, so page 3 holds rows 21 to 30. first 0 gives ceil(0.1) =
        /// 1. A count of 0 makes decimal.Divide throw.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@Filter", queryParams.Filter.AsEmptyIfNull());
            parameters.Add("@PID", queryParams.Pid);
            parameters.Add("@eid", SessionManager.EID);
            parameters.Add("@intPageNo", Math.Ceiling(decimal.Divide(first + Decimal.One, count)));
            parameters.Add("@intPageSize", count);
            parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            using (var context = DbContextFactory.Create())
            {
                var dt = context.QueryDataTable("Web_SearchPtypeBomVersion", parameters);
                // The item count is set from the rows on the returned page.
                SetItemCount(dt.Rows.Count);
                return dt;
            }
        }

        /// <summary>
        /// 重写筛选信息
        /// </summary>
        /// <param name="queryParams"></param>
        public override void SetQueryParams(BomVersionSelectorPageParam queryParams)
        {
            // Only Filter and IsSkipExactQuery are copied. Pid and the other values keep what the
            // constructor received.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
            this.queryParams.IsSkipExactQuery = queryParams.IsSkipExactQuery;
        }

        public override string GetReportType()
        {
            // Report type "bill" and type value 1 are constants the base data source reads.
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }

        /// <summary>
        /// 获取报表名
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            return "800100";
        }
    }
    #endregion


    /// <summary>
    /// BomVersionSelector Parameters
    /// </summary>
    [Serializable]
    public class BomVersionSelectorPageParam : PageBaseParams
    {
        public BillType BillType { get; set; }

        public int Pid { get; set; }

        public int ItemId { get; set; }

        public bool IsSkipExactQuery { get; set; }

        public string Filter { get; set; }
        //批处理
        public bool IfMult { get; set; }

    }
}
