/*
 * Serves a selector page that lists draft send bills for quality inspection, in self-made,
 * purchase and subcontract variants. The controller first works out the date range from the
 * initial-bill flag and stores it in pageParams. It then builds a master provider and a detail
 * provider from those parameters and fills the page context with feature flags, a title and a
 * config id. The data provider picks one of three stored procedures by the pair of source bill
 * type and bill type. Later filter changes reach it through SetQueryParams, which copies only part
 * of the parameters.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Web;
using BillType = TelriDor.Web.Models.BillType;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Controller for the selector page; the pageParams.BillType value drives the title, the
    /// date-field flags, the config id and the counterpart type sent to the client.
    /// </summary>
    public class SelectPQSendBill : SelectBillBaseController<SelectPQBILLPageParam>      
    {
        public override void Initialize()
        {
            base.Initialize();

            // The dates are written into pageParams before either provider is constructed, so both
            // providers start with this computed range; the end date is always the current time.
            string startDate= GetStartDate();
            pageParams.StartDate = startDate;
            pageParams.EndDate = DateTime.Now.FormatCN();

            // The master list provider and the detail provider are registered under separate
            // context keys, and both are given the same pageParams.
            Context["FillSelectDraftBillDs"] = new SelectPQSendBillDataProvider(pageParams);

            Context["DataSource"] =
                new SelectPQSendBillDetailDataProvider(pageParams);

            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            // The produce-date and valid-date flags are true only when the user setting is on and
            // the bill type is neither the self-made nor the subcontract receive type, so those
            // two types never show these fields.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && pageParams.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && pageParams.BillType != (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && pageParams.BillType != (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE && pageParams.BillType != (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;

            // Runs after the flags so the title and type booleans come from the same BillType the
            // providers received.
            BindContext(pageParams.BillType);
        }

        /// <summary>
        /// Sets the title and the two type booleans; the subcontract check comes first, and any
        /// type that is neither subcontract nor self-made gets the purchase prefix in the title.
        /// </summary>
        private void BindContext(int billtype)
        {
            bool isSelfMadel = billtype == BillType.SELFMADE_RECEIVEBILL_VCHTYPE.ToInt();
            bool isSubcontract = billtype == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE.ToInt();
            if (isSubcontract)
            {
                Context["title"] = "委外送检单列表";
            }
            else
            {
                Context["title"] = (isSelfMadel ? "生产" : "采购") + "送检单列表";
            }

            Context["isSelfMadel"] = isSelfMadel;
            Context["isSubcontract"] = isSubcontract;
        }

        /// <summary>
        /// Chooses the config id from the bill type alone: self-made gives
        /// "selectselfmadepqsend_0", the purchase receive type gives "selectbuypqsend_0", and every
        /// other type falls into the subcontract suffix, e.g. "selectsubcontractpqsend_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var suffix = base.InitConfigId(entity);

            if (pageParams.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
            {
                suffix = "selectselfmadepqsend";
            }
            else if (pageParams.BillType == (int)BillType.采购收货单)
            {
                suffix = "selectbuypqsend";
            }
            else
            {
                suffix = "selectsubcontractpqsend";
            }

            return string.Format("{0}_{1}", suffix, "0");
        }

        /// <summary>
        /// When IsIni is 1 the range starts at the initial bill date; any other value, including 0,
        /// starts at the month-process date.
        /// </summary>
        private string GetStartDate()
        {
            if (pageParams.IsIni != 1)
            {
                return StypeMonthProcSetting.MonthProcDate;
            }

            return ApplicationUtil.GetIniBillDate();
        }

        /// <summary>
        /// Builds the inspection-state drop-down with values 1 to 4; only the first item passes
        /// true as its third argument.
        /// </summary>
        private DropDownItemsModel auditBindList()
        {
            var _model = new DropDownItemsModel();
            _model.AddItem(1, "未完成质检", true, true);
            _model.AddItem(2, "未引用质检", false, true);
            _model.AddItem(3, "已引用未完成质检", false, true);
            _model.AddItem(4, "已完成质检", false, true);
            return _model;
        }

        /// <summary>
        /// Adds the client-side context: the user type setting, the audit list, the bill type as
        /// text, the counterpart type, and a fresh date range using the same start rule as
        /// Initialize.
        /// </summary>
        protected override void InitializeContext(InitializeContextList item)
        {
            string strBillType = pageParams.BillType.ToString();
            string wid = pageParams.Cid.ToString();
            string did = pageParams.Sid.HasValue ? pageParams.Sid.Value.ToString() : UserInfoSetting.SID.ToString();

            // The bill style (field 4 of the bill information) is looked up by the bill type (field 2),
            // as the other selectors do. getBtypeLx reads the counterpart type from it.
            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(strBillType), 2, 4);

            item.AddContext("userstype", UserConfigSetting.IfSType);

            item.AddContext("auditlist", auditBindList().Items);

            item.AddContext("billtype", strBillType);

            item.AddContext("IfSType", UserConfigSetting.IfSType);

            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay);

            item.AddContext("btypeLx",
                getBtypeLx(strBillStyle));

            // Recomputed here rather than read from pageParams, so it follows the same IsIni rule
            // independently of what Initialize stored.
            item.AddContext("startDate", GetStartDate());

            item.AddContext("endDate", DateTime.Now.FormatCN());
        }

        /// <summary>
        /// Returns the initial bill date only when isInit is 1; otherwise it returns an empty
        /// string instead of the month-process date.
        /// </summary>
        private string GetStartDate(int isInit)
        {
            if (isInit == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            return string.Empty;
        }

        /// <summary>
        /// Script-callable method that looks up the load URL for a bill type through the shared
        /// selector service.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// The order of checks matters: "B1B2" contains "B1", so it must be tested before "B1". For
        /// example, a style of "B1B2" gives All, "B1" gives Buy, "B2" gives Sale, and a style with
        /// none of these also gives Buy. The BtypeAll user setting overrides the style entirely.
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            if (UserConfigSetting.BtypeAll)
            {
                return (int)LoadBuySaleBillType.All;
            }

            if (strBillStyle.IndexOf("B1B2") >= 0)
            {
                return (int)LoadBuySaleBillType.All;
            }
            if (strBillStyle.IndexOf("B1") >= 0)
            {
                return (int)LoadBuySaleBillType.Buy;
            }
            if (strBillStyle.IndexOf("B2") >= 0)
            {
                return (int)LoadBuySaleBillType.Sale;
            }
            return (int)LoadBuySaleBillType.Buy;
        }
    }

    /// <summary>
    /// Master data source for the selector; it runs against the session connection string and keeps
    /// its own queryParams, which Query reads on each load.
    /// </summary>
    [Serializable]
    public class SelectPQSendBillDataProvider : ReportMemoryDataSource<SelectPQBILLPageParam>
    {
        public SelectPQSendBillDataProvider(SelectPQBILLPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        private DataTable SelfMadePQQuery()
        {
            DataTable dt = new DataTable();

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@SourceBillType", queryParams.SourceBillType);
            parameters.Add("@BeginDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@SId", queryParams.Sid == null ? 0 : queryParams.Sid);
            parameters.Add("@CId", queryParams.Cid);
            parameters.Add("@Wid", queryParams.Wid.AsEmptyIfNull());
            parameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@QCState", queryParams.QCState);
            parameters.Add("@IfAudit", queryParams.IfAudit);
            parameters.Add("@Isini", queryParams.IsIni);
            parameters.Add("@Remarks", queryParams.Remarks);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@PIDS", queryParams.PIDS);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Maker", queryParams.Maker);
            parameters.Add("@OrderBy", "BillDate DESC, a.BillCode");
            parameters.Add("@BillType", queryParams.BillType.ToString());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            using (var db = DbContextFactory.Create())
            {
                // The context is created per call and disposed by the using block, so each query
                // opens its own database context.
                dt = db.QueryDataTable("Gp_QueryBill_SelfMadePQIndexDraft", parameters, commandType:CommandType.StoredProcedure);
            }

            return dt;
        }

        private DataTable SubcontractPQQuery()
        {
            DataTable dt = new DataTable();

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@SourceBillType", queryParams.SourceBillType);
            parameters.Add("@BeginDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@SId", queryParams.Sid == null ? 0 : queryParams.Sid);
            parameters.Add("@CId", queryParams.Cid);
            parameters.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            parameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@QCState", queryParams.QCState);
            parameters.Add("@IfAudit", queryParams.IfAudit);
            parameters.Add("@Isini", queryParams.IsIni);
            parameters.Add("@Remarks", queryParams.Remarks);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@PIDS", queryParams.PIDS);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Maker", queryParams.Maker);
            parameters.Add("@OrderBy", "BillDate DESC, a.BillCode");
            parameters.Add("@BillType", queryParams.BillType.ToString());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Gp_QueryBill_SubcontractPQIndexDraft", parameters, commandType: CommandType.StoredProcedure);
            }

            return dt;
        }

        private DataTable BuyPQQuery()
        {
            DataTable dt = new DataTable();

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BeginDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            //表单默认将查询条件SId 重置为0 （0 代表全部）
            parameters.Add("@SId", queryParams.Sid == null ? 0 : queryParams.Sid);
            parameters.Add("@DealBid", queryParams.DealBid.AsEmptyIfNull());
            parameters.Add("@EId", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@BId", queryParams.Bid.AsEmptyIfNull());
            parameters.Add("@DId", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@QCState", queryParams.QCState);
            parameters.Add("@IfAudit", queryParams.IfAudit);
            parameters.Add("@Isini", queryParams.IsIni);
            parameters.Add("@SourceBillType", queryParams.SourceBillType);
            parameters.Add("@Remarks", queryParams.Remarks);
            parameters.Add("@Comment", queryParams.Comment);
            parameters.Add("@PIDS", queryParams.PIDS);
            parameters.Add("@Explain", queryParams.Explain);
            parameters.Add("@Maker", queryParams.Maker);
            parameters.Add("@OrderBy", "BillDate DESC, a.BillCode");
            parameters.Add("@BillType", (queryParams.BillType).ToString());
            parameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());

            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Gp_QueryBill_BuyPQIndexDraft", parameters, commandType:CommandType.StoredProcedure);
            }

            return dt;
        }
        /// <summary>
        /// Both halves of a condition must match to leave the purchase path. For example, BillType
        /// set to the self-made receive type with a source type other than the self-made processing
        /// bill still runs BuyPQQuery.
        /// </summary>
        protected override DataTable Query()
        {
            if (queryParams.SourceBillType == (int)BillType.自制加工单
                && queryParams.BillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
            {
                return SelfMadePQQuery();
            }

            if (queryParams.SourceBillType == (int)BillType.委外进货单
               && queryParams.BillType == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
            {
                return SubcontractPQQuery();
            }

            return BuyPQQuery();
        }

        /// <summary>
        /// Only this subset is copied from the incoming parameters. SourceBillType, Cid, Wid
        /// and IsIni keep the values the provider was constructed with,
        /// so every query procedure still sees the originals for those.
        /// </summary>
        public override void SetQueryParams(SelectPQBILLPageParam queryParams)
        {
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.DealBid = queryParams.DealBid;
            this.queryParams.Did = queryParams.Did;
            this.queryParams.Eid = queryParams.Eid;
            this.queryParams.Bid = queryParams.Bid;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.IfAudit = queryParams.IfAudit;
            this.queryParams.Status = queryParams.Status;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Remarks = queryParams.Remarks;
            this.queryParams.PIDS = queryParams.PIDS;
            this.queryParams.QCState = queryParams.QCState;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }

        /// <summary>
        /// Identifies this source as a bill report to the base report machinery.
        /// </summary>
        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Marks this provider as the Master view type.
        /// </summary>
        public override int GetType()
        {
            return (int)ReportViewType.Master;
        }

        /// <summary>
        /// The report name is the source bill type number as text; because SetQueryParams leaves
        /// SourceBillType alone, the name stays the same for the provider's lifetime.
        /// </summary>
        public override string reportName()
        {
            return queryParams.SourceBillType.ToString();
        }
    }
}
