/*
 * Builds a bill-loading page with a master grid of QC bill headers and a detail grid of their
 * lines. Initialize registers LoadQCBillDataProvider and LoadQCBillDetailDataProvider, both built
 * from the same LoadQCBillPageParam, plus flags for the batch, production-date and valid-date
 * columns. InitializeContext adds the state drop-down, the default date range and the buy/sale
 * scope. Each provider runs one stored procedure with parameters taken from the page parameters
 * and the session operator.
 */
using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.UI;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class LoadBuyQCBill : SelectBillBaseController<LoadQCBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["FillSelectDraftBillDs"] = new LoadQCBillDataProvider(base.pageParams);
            base.Context["DataSource"] = new LoadQCBillDetailDataProvider(base.pageParams);
            // The three batch-related columns are shown only when their own setting is on and
            // Costing is 0, 2, 3 or 4. For any other Costing value all three are hidden.
            var ifsys = UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4;
            base.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && ifsys;
            base.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && ifsys;
            base.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && ifsys;
            base.Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
        }
        /// <summary>
        /// IsIni equal to 1 starts the range at the initial-bill date, and every other value uses
        /// the month processing date.
        /// </summary>
        private string GetStartDate()
        {
            if (pageParams.IsIni != 1)
            {
                return StypeMonthProcSetting.MonthProcDate;
            }
            else
            {
                return ApplicationUtil.GetIniBillDate();
            }
        }

        /// <summary>
        /// Four fixed options keyed 1 to 4, each added with the same two flags.
        /// </summary>
        private DropDownItemsModel QCStateBindList()
        {
            DropDownItemsModel itemsModel = new DropDownItemsModel();
            itemsModel.AddItem(1, "已引用未完成转单", false, true);
            itemsModel.AddItem(2, "已完成转单", false, true);
            itemsModel.AddItem(3, "未完成转单", false, true);
            itemsModel.AddItem(4, "未引用转单", false, true);
            return itemsModel;
        }


        protected override void InitializeContext(InitializeContextList item)
        {
            string BillType = base.pageParams.BillType.ToString();
            // BillType round-trips through a string and Convert.ToInt16, which throws if the value
            // is outside the 16-bit range.
            string strBillStyle = ApplicationUtil.CheckBillInfo(Convert.ToInt16(BillType), 2, 4);
            item.AddContext("userstype", UserConfigSetting.IfSType);
            item.AddContext("qcstatelist", this.QCStateBindList().Items);
            item.AddContext("billtype", BillType);
            item.AddContext("title", "采购质检单列表");
            item.AddContext("IfSType", UserConfigSetting.IfSType);
            item.AddContext("btypeLx", this.getBtypeLx(strBillStyle));
            // The default range runs from GetStartDate() to the current date, formatted by
            // FormatCN.
            item.AddContext("startDate", this.GetStartDate());
            item.AddContext("endDate", DateTime.Now.FormatCN());
        }


        private string GetStartDate(int isInit)
        {
            if (isInit == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Looks up the URL for loading a chosen bill of the given type through
        /// SelectorUtilsService.
        /// </summary>
        [WebMethod()]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Order matters: B1B2 is tested before B1 because any style containing B1B2 also contains
        /// B1. For example, with BtypeAll off, style B1B2 gives All, B2 alone gives Sale, and a
        /// style with neither gives Buy, the same as B1.
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            if (UserConfigSetting.BtypeAll)
            {
                return (int)LoadBuySaleBillType.All;
            }
            else
            {
                if (strBillStyle.IndexOf("B1B2") >= 0)
                {
                    return (int)LoadBuySaleBillType.All;
                }
                else if (strBillStyle.IndexOf("B1") >= 0)
                {
                    return (int)LoadBuySaleBillType.Buy;
                }
                else if (strBillStyle.IndexOf("B2") >= 0)
                {
                    return (int)LoadBuySaleBillType.Sale;
                }
                else
                {
                    return (int)LoadBuySaleBillType.Buy;
                }
            }
        }
    }

    /// <summary>
    /// Master grid source. It runs Gp_QueryBill_BuyPQIndexDraft with the date range, filters, audit
    /// and initial-bill flags, and a fixed ordering by bill date descending, then bill code.
    /// </summary>
    [Serializable]
    public class LoadQCBillDataProvider : ReportMemoryDataSource<LoadQCBillPageParam>
    {
        public LoadQCBillDataProvider(LoadQCBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false) { }

        protected override DataTable Query()
        {
            DataTable dtMaster = new DataTable();

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@BeginDate", this.queryParams.StartDate);
            param.Add("@EndDate", this.queryParams.EndDate);
            // Missing Sid and Cid are sent as 0, while the optional text IDs and bill code go
            // through AsEmptyIfNull.
            param.Add("@SId", this.queryParams.Sid.HasValue?this.queryParams.Sid:0);
            param.Add("@DealBid", this.queryParams.DealBid.AsEmptyIfNull()); 
            param.Add("@EId", this.queryParams.Eid.AsEmptyIfNull());  
            param.Add("@BId", this.queryParams.Bid.AsEmptyIfNull()); 
            param.Add("@DId", this.queryParams.Did.AsEmptyIfNull());
            param.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            // The operator comes from the session, not from the page parameters.
            param.Add("@OperatorId", SessionManager.EID); 
            param.Add("@IfAudit", this.queryParams.IfAudit); 
            param.Add("@Isini", this.queryParams.IsIni);
            param.Add("@SourceBillType", this.queryParams.SourceBillType);
            param.Add("@Cid", this.queryParams.Cid.HasValue ? this.queryParams.Cid.Value : 0);
            param.Add("@Remarks", this.queryParams.Remarks);
            param.Add("@Comment", this.queryParams.Comment);
            param.Add("@PIDS", this.queryParams.PIDS);
            param.Add("@Explain", this.queryParams.Explain);
            param.Add("@OrderBy", "BillDate DESC, a.BillCode");
            param.Add("@BillType", this.queryParams.BillType);
            param.Add("@Maker", this.queryParams.Maker);
            param.Add("@DiyConditon", this.queryParams.DiyConditon.AsEmptyIfNull());

            using (IDbContext db = this.DbContextFactory.Create())
            {
                dtMaster = db.QueryDataTable("Gp_QueryBill_BuyPQIndexDraft", param, null, null, CommandType.StoredProcedure);
            }

            return dtMaster;
        }

        /// <summary>
        /// Replaces the whole parameter object, so every filter field of the new request takes
        /// effect.
        /// </summary>
        public override void SetQueryParams(LoadQCBillPageParam queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            return "108";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        /// <summary>
        /// Both providers return the same report name and report type. This value marks the master
        /// view and is the only one of the three that differs from the detail provider.
        /// </summary>
        public override int GetType()
        {
            return (int)ReportViewType.Master;
        }
    }

    /// <summary>
    /// Detail grid source. It runs Web_QueryBill_BuyQCDetail for the bills in BillnumberIds, with
    /// status always sent as null and IsIncludeCompleted passed through.
    /// </summary>
    [Serializable]
    public class LoadQCBillDetailDataProvider : ReportMemoryDataSource<LoadQCBillPageParam>
    {
        public LoadQCBillDetailDataProvider(LoadQCBillPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, true) { }

        protected override DataTable Query()
        {
            DataTable dtDetail = new DataTable();
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@Billnumberid", this.queryParams.BillnumberIds);
            param.Add("@BillType", this.queryParams.BillType);
            param.Add("@status", null);
            param.Add("@PIDS", this.queryParams.PIDS.AsEmptyIfNull());
            param.Add("@CID", this.queryParams.Cid.HasValue ? this.queryParams.Cid.Value : 0);
            param.Add("@Remarks", this.queryParams.Remarks.AsEmptyIfNull());
            param.Add("@IsIncludeCompleted", this.queryParams.IsIncludeCompleted);
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@OrderBy", "BillDate DESC, a.BillCode");

            using (IDbContext db = this.DbContextFactory.Create())
            {
                dtDetail = db.QueryDataTable("Web_QueryBill_BuyQCDetail",param, null, null, CommandType.StoredProcedure);
            }
            return dtDetail;
        }

        public override void SetQueryParams(LoadQCBillPageParam queryParams)
        {
            this.queryParams = queryParams;
        }

        public override string reportName()
        {
            return "108";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return (int)ReportViewType.Detail;
        }
    }


    /// <summary>
    /// Extends the draft-bill selector parameters with the fields these providers add:
    /// BillnumberIds and IsIncludeCompleted for the detail query, and SourceBillType for the master
    /// query.
    /// </summary>
    [Serializable]
    public class LoadQCBillPageParam : SelectDraftBillPageParam
    {
        public string BillnumberIds { get; set; }
        public string Status { get; set; }
        public int SourceBillType { get; set; }
        public bool IsIncludeCompleted { get; set; }
    }
}
