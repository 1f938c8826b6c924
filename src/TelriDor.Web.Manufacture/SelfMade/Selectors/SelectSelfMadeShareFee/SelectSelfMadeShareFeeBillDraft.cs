/*
 * Serves the draft-bill selector for bill type 706. The controller seeds the page context with a
 * default date range, an audit-status list and a data source built from the page parameters. The
 * data source turns those parameters into a call to the Web_SelectSelfMadeShareFeeIndexDraft
 * stored procedure. The parameter class carries the filter values between the two: its string
 * fields start empty and IfAudit starts at "0", so a new instance already holds a complete set of
 * filter values. The controller also exposes GetLoadUrl so the page can open a chosen bill.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeTask;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeShareFee
{
    /// <summary>
    /// 自制分摊费用草稿单据查询Controller（706）
    /// </summary>
    [NeedLogin]
    public class SelectSelfMadeShareFeeBillDraft : SelectBillBaseController<SelectSelfMadeShareFeeBillDraftPageParams>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The default range runs from the month-processing date held in StypeMonthProcSetting
            // to today, formatted by FormatCN.
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] = DateTime.Now.FormatCN();
            // The data source starts from the current pageParams, and later filter changes reach
            // it through SetQueryParams.
            Context["DataSource"] = new SelectSelfMadeShareFeeBillDraftDataSource(pageParams);
            Context["auditlist"] = auditBindList();
            // Matches the "706" that the data source returns from reportName, so the page and the
            // report name refer to the same bill type.
            Context["billtype"] = "706";

        }

        /// <summary>
        /// 获取单据加载信息
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billType)
        {
            // Delegates to SelectorUtilsService with whatever bill type the page sends, so the
            // method is not limited to 706.
            return SelectorUtilsService.GetLoadUrl(billType);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
        }

        /// <summary>
        /// 获取审核状态初始化对象
        /// </summary>
        /// <returns>审核状态</returns>
        private IHashObjectList auditBindList()
        {
            // BindAuditStatus is called with false, and Initialize stores the list it returns
            // under auditlist.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
    }

    /// <summary>
    /// 草稿单据查询信息
    /// </summary>
    [Serializable]
    public class SelectSelfMadeShareFeeBillDraftDataSource : ReportMemoryDataSource<SelectSelfMadeShareFeeBillDraftPageParams>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="draftPageParams">查询参数</param>
        public SelectSelfMadeShareFeeBillDraftDataSource(SelectSelfMadeShareFeeBillDraftPageParams draftPageParams)
            : base(ConnectionUtils.GetSessionConnectionString, draftPageParams, false)
        {

        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="argument">查询参数</param>
        public override void SetQueryParams(SelectSelfMadeShareFeeBillDraftPageParams argument)
        {
            // Replaces the whole parameter object, so every filter comes from the latest argument
            // and nothing from the previous one is kept.
            queryParams = argument;
        }

        /// <summary>
        /// 查询内容，根据传入参数
        /// </summary>
        /// <returns>符合条件的查询结果</returns>
        protected override DataTable Query()
        {
            SqlDbParameters parms = new SqlDbParameters();
            // The operator is read from the session's EID rather than from the parameter object,
            // so every query runs for the logged-in user.
            parms.Add("@OperatorId", SessionManager.EID);
            parms.Add("@StartDate", queryParams.StartDate);
            parms.Add("@EndDate", queryParams.EndDate);
            parms.Add("@BillCode", queryParams.BillCode);
            parms.Add("@Explain", queryParams.Explain);
            parms.Add("@Comment", queryParams.Comment);
            parms.Add("@Eid", queryParams.Eid);
            parms.Add("@DID", queryParams.DID);
            parms.Add("@Maker", queryParams.Maker);
            parms.Add("@IfAudit", queryParams.IfAudit);
            // Only Remarks and DiyConditon pass through AsEmptyIfNull; the other string filters
            // are sent as they stand and rely on their string.Empty defaults.
            parms.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            parms.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            DataTable result;
            // The context is disposed when the block ends, after QueryDataTable has returned its
            // DataTable, so the result that leaves the method is held only in memory.
            using (var dbContext = DbContextFactory.Create())
            {
                result = dbContext.QueryDataTable("Web_SelectSelfMadeShareFeeIndexDraft", parms, null, null, CommandType.StoredProcedure);
            }

            return result;
        }

        /// <summary>
        /// 获取报表标识
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            // Fixed at "706" whatever the parameters contain, matching the billtype value the
            // controller puts in Context.
            return "706";
        }

        /// <summary>
        /// 获取报表类型
        /// </summary>
        /// <returns></returns>
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// 获取报表类型
        /// </summary>
        /// <returns></returns>
        public override int GetType()
        {
            // Returns 1, the same value the dispatch index provider returns; the task detail
            // provider returns 3 and the dispatch detail provider returns 2.
            return 1;
        }
    }

    /// <summary>
    /// 查询参数
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelectSelfMadeShareFeeBillDraftPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNumberId { get; set; } = string.Empty;

        /// <summary>
        /// 单据代码
        /// </summary>
        public string BillCode { get; set; } = string.Empty;

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; } = string.Empty;

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// 业务员
        /// </summary>
        public string Eid { get; set; } = string.Empty;

        /// <summary>
        /// 部门
        /// </summary>
        public string DID { get; set; } = string.Empty;

        /// <summary>
        /// 制单人
        /// </summary>        
        public string Maker { get; set; } = string.Empty;


        /// <summary>
        /// 审核状态
        /// </summary>
        public string IfAudit { get; set; } = "0";

        /// <summary>
        /// 二维码
        /// </summary>
        public string Remarks { get; set; } = "";
        /// <summary>
        /// 自定义报表条件
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }

}
