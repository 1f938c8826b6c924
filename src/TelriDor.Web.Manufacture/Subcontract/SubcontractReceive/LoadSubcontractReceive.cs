/*
 * Serves the subcontract-receive bill listing: a report source that queries the list with @Draft
 * set to 0, and the page controller that sets up the draft list. Both providers call the stored
 * procedure Web_LoadSubcontractReceiveDraft with the same filter set, told apart by @Draft.
 * Initialize writes a default date range and SID into pageParams, then wraps them in a
 * LoadSubcontractReceiveDraftDataProvider placed in Context as the pager source. InitializeContext
 * and SetMoneyType supply the page's starting values and a currency list that opens with a blank
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules;
using Newtonsoft.Json;
using JalviTec.ORM;
using InitializeContextList = TelriDor.Web.Core.Pages.InitializeContextList;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractReceive
{
    #region 已审核
    [Serializable]
    public class LoadSubcontractReceiveDataProvider : ReportMemoryDataSource<LoadSubcontractReceivePageParam>
    {
        public LoadSubcontractReceiveDataProvider(LoadSubcontractReceivePageParam param) : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, false) { }

        /// <summary>
        /// Replaces the whole parameter object, and Query reads every filter from queryParams when
        /// it runs.
        /// </summary>
        public override void SetQueryParams(LoadSubcontractReceivePageParam argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            // String filters such as EIDs or BillCode go through AsEmptyIfNull, while the dates,
            // SID, CID, DealBIDs, ClientBIDs and BIDs are passed as they stand; @Draft 0 is the
            // only value that sets this list apart from the draft one.
            var searchParams = new SqlDbParameters
            {
                {"@OperatorID",SessionManager.EID},
                {"@StartDate",queryParams.StartDate},
                {"@EndDate",queryParams.EndDate},
                {"@SID",queryParams.SID},
                {"@DealBIDs",queryParams.DealBIDs},
                {"@CID",queryParams.CID},
                {"@ClientBIDs",queryParams.ClientBIDs},
                {"@BIDs",queryParams.BIDs},
                {"@EIDs",queryParams.EIDs.AsEmptyIfNull()},
                {"@DIDs",queryParams.DIDs.AsEmptyIfNull()},
                {"@KOutIDs",queryParams.KOutIDs.AsEmptyIfNull()},
                {"@Makers",queryParams.Makers.AsEmptyIfNull()},
                {"@BillCode",queryParams.BillCode.AsEmptyIfNull()},
                {"@Explain",queryParams.Explain.AsEmptyIfNull()},
                {"@Comment",queryParams.Comment.AsEmptyIfNull()},
                {"@ProductPIDs",queryParams.ProductPIDs.AsEmptyIfNull()},
                {"@MaterialPIDs",queryParams.MaterialPIDs.AsEmptyIfNull()},
                {"@ProductRemarks",queryParams.ProductRemarks.AsEmptyIfNull()},
                {"@MaterialRemarks",queryParams.MaterialRemarks.AsEmptyIfNull()},
                {"@Draft",0},
                {"@DiyConditon",queryParams.DiyConditon.AsEmptyIfNull()},
            };


            DataTable dataTable;
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dataTable = dbcontext.QueryDataTable("Web_LoadSubcontractReceiveDraft",
                    searchParams);
            }

            return dataTable;
        }


        /// <summary>
        /// Report id, report type and the int kind are the same values the draft provider returns.
        /// </summary>
        public override string reportName()
        {
            return "804";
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
    /// The rest of its members stand in LoadSubcontractReceiveBill.cs
    /// </summary>
    public partial class LoadSubcontractReceivePageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 不通过原因
        /// </summary>
        public string IfAudit { get; set; } = "0";
    }
    #endregion

    /// <summary>
    /// 加工收货（草稿）
    /// </summary>
    public class LoadSubcontractReceiveDraft : TelriDor.Web.Core.Pages.SelectBillBaseController<LoadSubcontractReceiveDraftPageParam>
    {
        /// <summary>
        /// base.Initialize runs first, and the defaults are written into pageParams before it is
        /// handed to the draft provider, so the first load covers the month-processing date through
        /// today with SID 2.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;

            var monthProcDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.StartDate = monthProcDate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            pageParams.SID = 2;
            this.Context["PagerDataSource"] = new LoadSubcontractReceiveDraftDataProvider(pageParams);
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            // Audit-status choices come from AuditStatusOfDraftBillHelper, with false passed
            // through.
            Context["auditlist"] = auditBindList();
        }

        /// <summary>
        /// Seeds the same start and end dates as Initialize, along with the SType visibility flag
        /// and the currency list, each added with false as the third argument.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);

            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);

            item.AddContext("Currencies", SetMoneyType(), false);
        }

        /// <summary>
        /// Loads every currency with Deleted = 0, highest CID first, and inserts an all-empty row
        /// at index 0; for example, currencies with CID 1 and 3 come back as blank, 3, 1.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList results = new HashObjectList();
            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                results = dbcontext.Select(sql);
            }
            // The blank row uses the same six keys as the query's columns, so it binds like a real
            // currency.
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("cid", "");
            item.Add("usercode", "");
            item.Add("fullname", "");
            item.Add("Sysrow", "");
            item.Add("basistype", "");
            item.Add("rate", "");
            results.Insert(0, new HashObject(item));
            return results;
        }

        /// <summary>
        /// Ajax entry point that returns SelectorUtilsService's load URL for the given bill type.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);//审核标记
        }
    }
}
