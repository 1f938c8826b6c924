/*
 * Backs two bill-selection pages for self-made overflow bills: one lists saved bills and the other
 * lists drafts. Each controller's Initialize fills its page-parameter object with a default date
 * range and an SID of 2. It then stores a data source built from that object in Context under
 * "DataSource". Each data source turns its parameter object into stored-procedure parameters and
 * returns the resulting DataTable; SetQueryParams swaps the object that Query reads, so the last
 * one set wins. Both controllers also expose GetLoadUrl, which maps a bill type to a load URL
 * through SelectorUtilsService.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using System;
using TelriDor.Common;
using System.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;
using System.Data;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeOverFlow
{
    /// <summary>
    /// Controller for the saved-bill list; the data source it creates in Initialize reads the same
    /// LoadSelfMadeOverFlowBillPageParams object.
    /// </summary>
    public class LoadSelfMadeOverFlowBill : SelectBillBaseController<LoadSelfMadeOverFlowBillPageParams>
    {
        public override void Initialize()
        {
            // Runs before the defaults below, so the date range and SID set here overwrite any
            // value the base setup gave those fields.
            base.Initialize();

            // The range runs from StypeMonthProcSetting.MonthProcDate to today as formatted by
            // FormatCN, the same two values InitializeContext sends to the page.
            this.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            // Set to 2 before the data source is built. Query() sends this value as @SID.
            this.pageParams.SID = 2;
            // The data source is built from a parameter object that already holds the defaults set
            // above.
            this.Context["DataSource"] = new LoadSelfMadeOverFlowDataSource(pageParams);
            // The page gets an empty string when LIMIT_CHECKCOSTPRICE is set and the mask "****"
            // otherwise; the draft controller sets no such value.
            this.Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        /// <summary>
        /// Sends startup values to the page; billtype goes in as the int from pageParams, whereas
        /// the draft controller converts it to a string first.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", pageParams.BillType);
        }

        /// <summary>
        /// Ajax entry point: the page passes a bill type and receives whatever BillLoadUrl
        /// SelectorUtilsService returns for it, with no check here.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    #region 查询范围类，参数
    /// <summary>
    /// Serializable in-memory report source for saved bills, built on the session connection
    /// string; its report name and type come from the overrides below.
    /// </summary>
    [Serializable]
    public class LoadSelfMadeOverFlowDataSource : ReportMemoryDataSource<LoadSelfMadeOverFlowBillPageParams>
    {
        public LoadSelfMadeOverFlowDataSource(LoadSelfMadeOverFlowBillPageParams pageParams) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, pageParams, false)
        {

        }
        #region 查询范围，参数
        /// <summary>
        /// Replaces the parameter object that Query reads, with no copy or validation, so every
        /// filter must be set before the next Query.
        /// </summary>
        public override void SetQueryParams(LoadSelfMadeOverFlowBillPageParams argument)
        {
            this.queryParams = argument;
        }
        #endregion
        /// <summary>
        /// Maps each filter to a named parameter, runs Web_LoadSelfMadeStockBill and returns its
        /// table; the operator comes from SessionManager.EID, not from the page.
        /// </summary>
        protected override System.Data.DataTable Query()
        {
            SqlDbParameters SQLPara = new SqlDbParameters();
            SQLPara.Add("@OperatorID", SessionManager.EID);
            SQLPara.Add("@BillType", queryParams.BillType);
            SQLPara.Add("@StartDate", queryParams.StartDate);
            SQLPara.Add("@EndDate", queryParams.EndDate);
            // The SID filter is taken from the page parameters.
            SQLPara.Add("@SID", queryParams.SID);
            SQLPara.Add("@WID", queryParams.WID);
            SQLPara.Add("@EID", queryParams.EID);
            SQLPara.Add("@DID", queryParams.DID);
            SQLPara.Add("@Maker", queryParams.Maker);
            SQLPara.Add("@BillCode", queryParams.BillCode);
            SQLPara.Add("@Explain", queryParams.Explain);
            SQLPara.Add("@Comment", queryParams.Comment);
            // The int IfRedword property feeds @IfRedWord; the two names differ only in case.
            SQLPara.Add("@IfRedWord", queryParams.IfRedword);
            // Only Remarks and DiyConditon pass through AsEmptyIfNull; the other string filters,
            // such as Maker or BillCode, reach the procedure as they are, null included.
            SQLPara.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            SQLPara.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The database context lives only for this call; the returned DataTable is what
            // outlives the using block.
            using (var db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_LoadSelfMadeStockBill", SQLPara, null, null, CommandType.StoredProcedure);
            }
        }
        public override string reportName()
        {

            // The report name is the bill type number as text, e.g. BillType 37 gives "37".
            return queryParams.BillType.ToString();
        }
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Returns 1, the same value as the draft source.
        /// </summary>
        public override int GetType()
        {
            return 1;
        }
    }
    #endregion

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class LoadSelfMadeOverFlowBillPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否已红冲
        /// </summary>
        public int IfRedword { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 自定义
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }

    /// <summary>
    /// Controller for the draft list; it follows the saved-bill controller but adds display and
    /// audit-status values to the page context.
    /// </summary>
    public class LoadSelfMadeOverFlowBillDraft : SelectBillBaseController<LoadSelfMadeOverFlowBillDraftPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            var StartDate = StypeMonthProcSetting.MonthProcDate;

            this.pageParams.StartDate = StartDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            // Same SID default as the saved-bill controller, stored here in a non-nullable int.
            this.pageParams.SID = 2;
            this.Context["DataSource"] = new LoadSelfMadeOverFlowBillDraftDataProvider(pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            var BillType = this.pageParams.BillType.ToString();
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("billtype", BillType);
            //用于界面显示的控制
            item.AddContext("IfSType", UserConfigSetting.IfSType);
            //查询页审核状态
            item.AddContext("auditlist", auditBindList());
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        #region 审核状态
        /// <summary>
        /// Builds the audit-status choices for the query page by calling BindAuditStatus with
        /// false; each InitializeContext call builds a new list.
        /// </summary>
        IHashObjectList auditBindList()
        {
            return BillPublicService.Auditing.AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
        #endregion
    }

    /// <summary>
    /// In-memory report source for drafts, with the same connection and constructor flags as the
    /// saved-bill source but a different procedure and parameter names.
    /// </summary>
    [Serializable]
    public class LoadSelfMadeOverFlowBillDraftDataProvider : ReportMemoryDataSource<LoadSelfMadeOverFlowBillDraftPageParams>
    {
        public LoadSelfMadeOverFlowBillDraftDataProvider(LoadSelfMadeOverFlowBillDraftPageParams queryParams) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }
        protected override DataTable Query()
        {
            DataTable dt = new DataTable();
            SqlDbParameters sqlparams = new SqlDbParameters();
            sqlparams.Add("@OperatorId", SessionManager.EID);
            sqlparams.Add("@BeginDate", queryParams.StartDate);
            sqlparams.Add("@EndDate", queryParams.EndDate);
            sqlparams.Add("@SID", queryParams.SID);
            sqlparams.Add("@WID", queryParams.WID);
            sqlparams.Add("@DID", queryParams.DID);
            sqlparams.Add("@EID", queryParams.EID);
            sqlparams.Add("@Maker", queryParams.Maker);
            // BillCode passes through AsEmptyIfNull here on top of its "" default, while the
            // saved-bill query sends BillCode as it is.
            sqlparams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            sqlparams.Add("@Explain", queryParams.Explain);
            sqlparams.Add("@Comment", queryParams.Comment);
            sqlparams.Add("@BillType", queryParams.BillType);
            // IfAudit is a string that defaults to "0" in the parameter class.
            sqlparams.Add("@IfAudit", queryParams.IfAudit);
            sqlparams.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            sqlparams.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            using (var db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QuerySelfMadeStockBillIndexDraft", sqlparams, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }
        /// <summary>
        /// Replaces the filter object in the same way as the saved-bill source, so Query uses
        /// whichever object was set last.
        /// </summary>
        public override void SetQueryParams(LoadSelfMadeOverFlowBillDraftPageParams argument)
        {
            this.queryParams = argument;
        }
        public override string reportName()
        {

            return queryParams.BillType.ToString();
        }
        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
    /// <summary>
    /// Draft filter set: SID is a plain int, so a number is always sent, IfAudit defaults to "0",
    /// and BillCode, Remarks and DiyConditon default to empty strings.
    /// </summary>
    [Serializable]
    public class LoadSelfMadeOverFlowBillDraftPageParams : SelectBillPageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///  经手人
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; } = "";

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否复核
        /// </summary>
        public string IfAudit { get; set; } = "0";

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 自定义
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
