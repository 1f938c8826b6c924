/*
 * Serves the bill lookup and draft list page for one bill type. Initialize sets the date range
 * from the month-process date to today and puts a LoadSharedBillDataProvider into Context.
 * InitializeContext adds the title, dates and flags, several of which depend on Draft. The
 * provider runs the Web_QuerySharedBill stored procedure with the filters held in
 * LoadSharedPageParam and keeps the result in memory. Its SetQueryParams replaces the whole params
 * object.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 单据调阅
    /// </summary>
    public class SelectSharedBill : SelectBillBaseController<LoadSharedPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            string startDate = GetStartDate();
            pageParams.StartDate = startDate;
            pageParams.EndDate =  DateTime.Now.FormatCN();

            Context["DataSource"] = new LoadSharedBillDataProvider(pageParams);
            Context["SelectSharedBill"] = "SelectSharedBill" + pageParams.BillType.ToString();
        }

        /// <summary>
        /// 开始日期
        /// </summary>               
        private string GetStartDate()
        {
            return StypeMonthProcSetting.MonthProcDate;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            string billType = pageParams.BillType.ToString();

            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(billType), 2, 4);

            item.AddContext("userstype", UserConfigSetting.IfSType, false);
            item.AddContext("billtype", billType);
            string title = "草稿列表";
            // Draft 0 selects the bill lookup title, and any other value keeps the draft list
            // title.
            if (pageParams.Draft == 0)
            {
                title = "单据调阅";
            }
            item.AddContext("title", title);
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
            item.AddContext("startDate", GetStartDate());
            item.AddContext("endDate",  DateTime.Now.FormatCN());
            // showRedword is true only for Draft 0 and IsDraft only for Draft 1, so any other
            // Draft value shows neither.
            item.AddContext("showRedword", pageParams.Draft == 0, false);
            // The audit status helper is called with false here, whereas the draft stock selector
            // passes whether the list is for initial bills.
            item.AddContext("auditlist", auditBindList(), false);
            item.AddContext("IsDraft", pageParams.Draft == 1, false);
        }

        /// <summary>
        /// 审核状态下拉数据源
        /// </summary>
        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        private string GetStartDate(int isInit)
        {
            // Returns the initial bill date only when isInit is 1, and an empty string for any
            // other value.
            if (isInit == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            else
            {
                return string.Empty;
            }
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
    [Serializable]
    public class LoadSharedBillDataProvider : ReportMemoryDataSource<LoadSharedPageParam>
    {
        public LoadSharedBillDataProvider(LoadSharedPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        #region 查询
        protected override DataTable Query()
        {
            DataTable dt = new DataTable();
            SqlDbParameters sqlParams = new SqlDbParameters();
            // The operator comes from the session at the time the query runs, not from
            // queryParams.
            sqlParams.Add("@OperatorId", SessionManager.EID);
            sqlParams.Add("@StartDate", queryParams.StartDate);

            sqlParams.Add("@EndDate", queryParams.EndDate);
            sqlParams.Add("@EIDs", queryParams.EIDs);
            sqlParams.Add("@DIDs", queryParams.DIDs);
            sqlParams.Add("@PIDs", queryParams.PIDs);
            sqlParams.Add("@Makers", queryParams.Makers);
            // BillCode, Remarks and DiyConditon are sent as empty strings when null or empty,
            // while the other string filters are passed as they are.
            sqlParams.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            sqlParams.Add("@Explain", queryParams.Explain);
            sqlParams.Add("@Comment", queryParams.Comment);
            sqlParams.Add("@BillType", queryParams.BillType);

            sqlParams.Add("@AIDS", queryParams.AIDs);
            sqlParams.Add("@SIDS", queryParams.SIDs);

            sqlParams.Add("@Draft", queryParams.Draft);
            //带归属的红冲标志
            sqlParams.Add("@IfRedWord", queryParams.IfRedWord);
            sqlParams.Add("@IfAudit", queryParams.IfAudit);
            sqlParams.Add("@remarks",queryParams.Remarks.AsEmptyIfNull());
            sqlParams.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            using (IDbContext db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QuerySharedBill", sqlParams, commandType: CommandType.StoredProcedure);
            }

            return dt;
        }
        #endregion

        public override void SetQueryParams(LoadSharedPageParam argument)
        {
            // The incoming object is kept by reference, so the next Query sees its current values.
            // CombinationPtypeSelectorDataProvider, by contrast, copies only two fields.
            this.queryParams = argument;
        }

        public override string reportName()
        {
            // The report name is the bill type number as text, such as "11" for type 11.
            return queryParams.BillType.ToString();
        }

        public override string GetReportType()
        {
            // The base receives fixed values from these overrides: report type "bill" and type 1.
            return "bill";
        }

        public override int GetType()
        {
            return 1;
        }
    }
    /// <summary>
    /// Filter set for the shared bill query. Query sends each property except Maker to
    /// Web_QuerySharedBill, together with the inherited start and end dates.
    /// </summary>
    [Serializable]
    public class LoadSharedPageParam : SelectBillPageBaseParams
    {
        public int BillType { get; set; }
        public string BillCode { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string PIDs { get; set; }
        public string AIDs { get; set; }
        public string Makers { get; set; }
        public string SIDs { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// The controller treats 0 as a normal bill lookup and 1 as a draft list.
        /// </summary>
        public int Draft { get; set; }
        public int IfRedWord { get; set; }
        public string IfAudit { get; set; }
        public string Maker { get; set; }
        public string Remarks { get; set; }
        public string DiyConditon { get; set; }
    }
}
