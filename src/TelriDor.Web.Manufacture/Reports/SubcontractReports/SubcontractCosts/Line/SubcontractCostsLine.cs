/*
 * Builds the flat (line) version of the subcontract finished-goods cost summary report. Initialize
 * publishes permission settings and a data provider into Context. The provider turns the page
 * parameters into one paged call to the Web_Query_SubcontractCostsLine stored procedure. Totals
 * come back through output parameters and are cached in sumData by Query. DoSum and
 * AddSummaryItems read that cache, so they show real values only after Query has run.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractCosts.Line
{
    /// <summary> 委外产成品成本汇总线性表 </summary>
    public class SubcontractCostsLine : ReportBaseController<SubcontractCostsLinePageParams>
    {
        /// <summary>
        /// Runs the base report setup first, then fills Context with what the view reads: the
        /// S-type display flag, the search, print and export permission settings, the detail-link
        /// permission, and the data source.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["SearchButton"] = LimitSetting.LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH;
            Context["PrintButton"] = LimitSetting.LIMIT_SUBCONTRACTGOODSCOSTLIST_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SUBCONTRACTGOODSCOSTLIST_EXPORT;
            Context["showDetail"] = LimitSetting.LIMIT_SUBCONTRACTRECEIVEDETAIL_SEARCH;
            // The data source is built here from this.pageParams; SetQueryParams later swaps in a
            // whole new parameter object rather than merging into it.
            Context["costssource"] = new SubcontractCostsLineDataProvider(this.pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "委外产成品成本汇总线性表",
            };
        }

        /// <summary>
        /// The base call still runs, but its result is overwritten, so this always returns
        /// LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH_LINE_0 whatever entity holds.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var tmp = base.InitConfigId(entity);
            tmp = "LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH_LINE";
            return string.Format("{0}_0", tmp);
        }
    }
    /// <summary> 委外产成品成本汇总线性表 </summary>
    [Serializable]
    public class SubcontractCostsLineDataProvider : SpDataProviderBase<SubcontractCostsLinePageParams>
    {
        /// <summary>
        /// Fallback parent column ID; Query sends it whenever the page parameters carry a null or
        /// empty Parid.
        /// </summary>
        protected string Parid { get; set; }

        public SubcontractCostsLineDataProvider(SubcontractCostsLinePageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            Parid = "00000";
            // The Line provider turns IsFirstSkipQuery off; the Tree provider leaves the base
            // value as it is.
            base.IsFirstSkipQuery = false;
        }
        public override void SetQueryParams(SubcontractCostsLinePageParams argument)
        {
            base.queryParams = argument;
        }

        /// <summary>
        /// Sends the filters and paging to the stored procedure and caches the total row count and
        /// column totals it returns; first is the zero-based index of the first row wanted and
        /// count is the page size.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();

            //传参
            parameters.Add("@startDate", queryParams.StartDate);
            parameters.Add("@endDate", queryParams.EndDate);
            // For example, Parid "" or null sends 00000, while Parid "12" sends 12.
            parameters.Add("@parid", string.IsNullOrEmpty(queryParams.Parid) ? Parid : queryParams.Parid);
            parameters.Add("@pid", queryParams.PID);
            parameters.Add("@bid", queryParams.BID);
            parameters.Add("@dealbid", queryParams.DealBID);
            parameters.Add("@eid", queryParams.EID);
            // The operator comes from the session, not from the page parameters, and is separate
            // from the @eid employee filter.
            parameters.Add("@OperatorID", SessionManager.EID);// 添加当前SessionID权限传参
            parameters.Add("@ReceiveZero", queryParams.ReceiveZero);
            parameters.Add("@billType", queryParams.BillType); //单据类型(0001,入库单;0002,退货单)
            parameters.Add("@did", queryParams.DID);
            parameters.Add("@kid", queryParams.KID);
            parameters.Add("@sid", queryParams.SID);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@pcid", queryParams.Pcid);
            parameters.Add("@isdraft", queryParams.IsDraft);
            parameters.Add("@brandid", queryParams.BrandID);
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // A zero page size would make the page-number division below throw, so it is raised to
            // 1.
            if (count == 0)
                count = 1;
            // Turns the row offset into a 1-based page number: with count 20, first 0 gives
            // ceil(1/20)=1, first 20 gives ceil(21/20)=2, and first 25 rounds up to 2 as well.
            parameters.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            parameters.Add("@intPageSize", count);
            // The row count across all pages, then nine decimal totals with precision 28 and scale
            // 8, are filled by the procedure and read back after the call.
            parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@up_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@middle_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@down_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@receiveqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@materialtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@processingfees", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@otherfees", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@costtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@instockqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            DataTable dt;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = dbContext.QueryDataTable("Web_Query_SubcontractCostsLine", parameters, null, 120, CommandType.StoredProcedure);
            }
            // Cleared on every query and refilled only when rows come back, so an empty page
            // leaves it empty; DoSum then reports 0 items and the footer gets zeros.
            sumData.Clear();
            if (dt.Rows.Count > 0)
            {
                sumData.Add("RowCount", parameters.Get<int>("@intRowCount"));
                sumData.Add("up_qty", parameters.Get<decimal>("@up_qty"));
                sumData.Add("middle_qty", parameters.Get<decimal>("@middle_qty"));
                sumData.Add("down_qty", parameters.Get<decimal>("@down_qty"));
                sumData.Add("receiveqty", parameters.Get<decimal>("@receiveqty"));
                sumData.Add("materialtotal", parameters.Get<decimal>("@materialtotal"));
                sumData.Add("processingfees", parameters.Get<decimal>("@processingfees"));
                sumData.Add("otherfees", parameters.Get<decimal>("@otherfees"));
                sumData.Add("costtotal", parameters.Get<decimal>("@costtotal"));
                sumData.Add("instockqty", parameters.Get<decimal>("@instockqty"));
            }
            // The item count is set from the output even when no rows come back, unlike sumData.
            SetItemCount(parameters.Get<int>("@intRowCount"));
            return dt;
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // Defaults to 0 when the last Query cached nothing.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }
        //计算合计
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Either branch adds all nine footer keys, so the view always finds every total, using
            // 0 when none were cached.
            if (sumData.Count > 0)
            {
                items.Add("up_qty", sumData["up_qty"]);
                items.Add("middle_qty", sumData["middle_qty"]);
                items.Add("down_qty", sumData["down_qty"]);
                items.Add("receiveqty", sumData["receiveqty"]);
                items.Add("materialtotal", sumData["materialtotal"]);
                items.Add("processingfees", sumData["processingfees"]);
                items.Add("otherfees", sumData["otherfees"]);
                items.Add("costtotal", sumData["costtotal"]);
                items.Add("instockqty", sumData["instockqty"]);
            }
            else
            {
                items.Add("up_qty", 0);
                items.Add("middle_qty", 0);
                items.Add("down_qty", 0);
                items.Add("receiveqty", 0);
                items.Add("materialtotal", 0);
                items.Add("processingfees", 0);
                items.Add("otherfees", 0);
                items.Add("costtotal", 0);
                items.Add("instockqty", 0);
            }
        }
    }

    /// <summary>
    /// The ID strings default to empty, so Query sends "" rather than null for an unset filter; the
    /// name properties are never read by Query.
    /// </summary>
    [Serializable]
    public class SubcontractCostsLinePageParams : PageBaseParams
    {
        /// <summary>
        /// ReceiveZero and IsDraft default to 0; StartDate and EndDate are passed to the procedure
        /// as raw strings with no parsing here.
        /// </summary>
        public int ReceiveZero { get; set; }  //是否显示0数量
        public string StartDate { get; set; } //开始日期
        public string EndDate { get; set; }   //结束日期
        /// <summary>
        /// Null by default, which makes Query fall back to the provider's 00000.
        /// </summary>
        public string Parid { get; set; }   //父栏目
        public int IsDraft { get; set; }   //是否显示草稿

        /// <summary> 产品ID </summary>
        public string PID { get; set; } = "";
        /// <summary> 产品名称(过程变量，前台不传值) </summary>
        public string PFullName { get; set; } = "";
        /// <summary> 客户/供应商ID </summary>
        public string BID { get; set; } = "";
        /// <summary> 客户/供应商名称(过程变量，前台不传值) </summary>
        public string BFullName { get; set; } = "";
        /// <summary> 商家ID </summary>
        public string DealBID { get; set; } = "";
        /// <summary> 商家(过程变量，前台不传值) </summary>
        public string DealBName { get; set; } = "";
        /// <summary> 员工ID </summary>
        public string EID { get; set; } = "";
        /// <summary> 员工名称(过程变量，前台不传值) </summary>
        public string EFullName { get; set; } = "";
        /// <summary> 单据类型 </summary>
        public string BillType { get; set; } = "";
        /// <summary> 单据名称(过程变量，前台不传值) </summary>
        public string BillName { get; set; } = "";
        /// <summary> 部门ID </summary>
        public string DID { get; set; } = "";
        /// <summary> 部门名称(过程变量，前台不传值) </summary>
        public string DFullName { get; set; } = "";
        /// <summary> 项目ID </summary>
        public string SID { get; set; } = "";
        /// <summary> 项目名称(过程变量，前台不传值) </summary>
        public string SFullName { get; set; } = "";
        /// <summary> 单据状态 </summary>
        public string Explain { get; set; } = "";
        /// <summary> 备注 </summary>
        public string Comment { get; set; } = "";
        /// <summary> 产品分类ID </summary>
        public string Pcid { get; set; } = "";
        /// <summary> 产品分类名称(过程变量，前台不传值) </summary>
        public string PCFullName { get; set; } = "";
        /// <summary> 品牌 </summary>
        public string BrandID { get; set; } = "";
        /// <summary> 品牌名称(过程变量，前台不传值) </summary>
        public string BrandName { get; set; } = "";
        /// <summary> 生产仓库 </summary>
        public string KID { get; set; } = "";
        /// <summary> 生产仓库(过程变量，前台不传值) </summary>
        public string KFullName { get; set; } = "";
    }

}
