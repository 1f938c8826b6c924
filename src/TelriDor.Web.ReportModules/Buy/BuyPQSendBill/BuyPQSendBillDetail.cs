/*
 * Drives the purchase inspection-submission detail report. The controller fills the page Context,
 * builds a memory data source, and exposes a web method that turns selected submission rows into
 * quality-check bills. The data provider takes its filters from the page parameter class and
 * normalizes dates in SetQueryParams. Query then sends every filter to the Web_SearchBuyPQDetail
 * stored procedure. Summary totals are declared for the quantity columns of the returned table.
 */
using Galbenia.Dependency;
using Galbenia.Language;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Buy.BuyPQSendBill
{
    [NeedLogin]
    public class BuyPQSendBillDetail : ReportBaseController<BuyPQSendBillDetailPageParam>, IGridConfigColumns
    {
        public IPublicAppService PublicAppService;

        public BuyPQSendBillDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// The bill type is fixed on pageParams first, so it is already set when the provider is
        /// built from pageParams and when base.Initialize runs last.
        /// </summary>
        public override void Initialize()
        {
            pageParams.BillType = (int)TelriDor.Web.Models.BillType.BUY_PQSENDBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["isDelete"] = LimitSetting.LIMIT_BUY_PQSEND_DELETE;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_BUY_PQSEND_DETAIL_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BUY_PQSEND_DETAIL_EXPORT;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;

            Context["BuyPQSendDataSource"] = new BuyPQSendBillDetailQueryDataProvider(pageParams);
            Context["allowBuyQC"] = LimitSetting.LIMIT_BUY_QC_BILL;

            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            base.Initialize();
        }

        /// <summary>
        /// Returns a list of per-bill outcomes. On null input, or when GenQCBillParams is null or
        /// empty, it returns one Fail entry with a message and never calls the service.
        /// </summary>
        [WebMethod]
        public List<GenBillOutputPro> GenerateBuyQCBill(GenerateBuyQCBillInput generateBuyQCBillInput)
        {
            List<GenBillOutputPro> ret = new List<GenBillOutputPro>();
            if (generateBuyQCBillInput == null
                || generateBuyQCBillInput.GenQCBillParams == null
                || !generateBuyQCBillInput.GenQCBillParams.Any())
            {
                ret.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = "没有可供生成的单据！请重试！"
                });
                return ret;
            }
            // User identity is taken from the session, overwriting what the client sent, and
            // IsAllDetail is forced to false before the application service generates the bills.
            var buyPQSendBillAppService = IocResolver.Resolve<IBuyPQSendBillAppService>();
            generateBuyQCBillInput.UserId = SessionManager.EID;
            generateBuyQCBillInput.UserName = SessionManager.UserName;
            generateBuyQCBillInput.IsAllDetail = false;
            ret = buyPQSendBillAppService.GenerateBuyQCBill(generateBuyQCBillInput);

            // When Record is set, the input is stored through SetGenPQBillRecord with billtype
            // BuyPQSendToBuyQCJob. This happens after generation, whatever outcomes ret holds.
            if (generateBuyQCBillInput.Record)
            {
                var hash = generateBuyQCBillInput.ToHashObject(false, true);
                hash["billtype"] = BillType.BuyPQSendToBuyQCJob;
                PublicAppService.SetGenPQBillRecord(hash);
            }
           
            return ret;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_BUY_PQSEND_DETAIL_SEARCH",
                PageTitle = "采购送检明细表"
            };
        }
    }

    /// <summary>
    /// Filter values for the report. Query sends missing text fields to the stored procedure as
    /// empty strings.
    /// </summary>
    [Serializable]
    public class BuyPQSendBillDetailPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }
        public int BillType { get; set; }
        public long BillNumberID { get; set; }
        //单据日期
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string SIDs { get; set; } //店铺名称
        public string BillCode { get; set; } //采购送检单号
        public string OrderBillCode { get; set; }//采购订单号
        public string EIDs { get; set; } //操作员ID
        public string DIDs { get; set; } //部门
        public string BIDs { get; set; } //供应商
        public string StockTypeIds { get; set; } //仓库类型名称
        public string PTypeIDs { get; set; } //商品类型
        public string PIDs { get; set; } //商品名称
        public string BrandIDs { get; set; } //品牌ID
        public string Comment { get; set; }  //备注
        public string Explain { get; set; }//说明
        public string Remarks { get; set; } //采购送检单备注
        public string OrderState { get; set; } //关闭状态，送检来源于订单时有此选择
        public int AuditState { get; set; } = -1;

        /// <summary>
        /// True by default. It is handed to the data source base constructor as its first-search
        /// skip flag.
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;
        public string DiyConditon { get; set; } = "";
    }

    [Serializable]
    public class
        BuyPQSendBillDetailQueryDataProvider : ReportMemoryDataSource<BuyPQSendBillDetailPageParam>
    {

        /// <summary>
        /// Passes the session connection string source, the parameters and their IsSkipFirstSearch
        /// flag to the memory data source base.
        /// </summary>
        public BuyPQSendBillDetailQueryDataProvider(BuyPQSendBillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {

        }

        /// <summary>
        /// Builds one parameter per filter, then opens a context from the resolved
        /// IDbContextFactory and returns the stored procedure's table. The using block disposes the
        /// context once the table is returned.
        /// </summary>
        protected override DataTable Query()
        {
            var sqlParams = new SqlDbParameters();
            // The operator comes from the session's EID, not from the OperatorID page parameter.
            sqlParams.Add("@OperatorID", SessionManager.EID);
            sqlParams.Add("@BillType", queryParams.BillType);
            // Missing text filters are sent as empty strings, so the procedure gets "" for an
            // unset filter.
            sqlParams.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            sqlParams.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            sqlParams.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            sqlParams.Add("@OrderBillCode", queryParams.OrderBillCode.IsNullOrEmpty() ? "" : queryParams.OrderBillCode);
            // The shop filter comes from the user's SID setting rather than the SIDs page
            // parameter.
            sqlParams.Add("@SIDs", UserInfoSetting.SID);
            sqlParams.Add("@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs);
            sqlParams.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            sqlParams.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            sqlParams.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            sqlParams.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            // OrderState is passed as it is, with no empty-string substitution, unlike the text
            // filters around it.
            sqlParams.Add("@OrderState", queryParams.OrderState); //残单状态，包括已关闭和未关闭
            sqlParams.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds); //仓库名称
            sqlParams.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            sqlParams.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);

            sqlParams.Add("@Explain",
                queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            sqlParams.Add("@Remarks",
                queryParams.Remarks.IsNullOrEmpty() ? "" : queryParams.Remarks);
            sqlParams.Add("@AuditState", queryParams.AuditState);

            sqlParams.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);

            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.QueryDataTable("Web_SearchBuyPQDetail", sqlParams, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// A null argument is ignored and the previous parameters stay. Otherwise they are
        /// replaced, and any non-empty date is parsed with Convert.ToDateTime and rewritten as
        /// yyyy-MM-dd, which drops any time of day. Text that cannot be read as a date makes
        /// Convert.ToDateTime throw a FormatException.
        /// </summary>
        public override void SetQueryParams(BuyPQSendBillDetailPageParam argument)
        {
            if (argument == null)
            {
                return;
            }

            queryParams = argument;

            if (!string.IsNullOrEmpty(queryParams.StartDate))
            {
                queryParams.StartDate = Convert.ToDateTime(queryParams.StartDate).ToString("yyyy-MM-dd");
            }

            if (!string.IsNullOrEmpty(queryParams.EndDate))
            {
                queryParams.EndDate = Convert.ToDateTime(queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Registers twelve summed columns, each quantity paired with its float counterpart. The
        /// base then adds its own items using the user's IsUseDefineTextSum setting.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("floatqty");
            items.Add("qcqty");
            items.Add("qcfloatqty");
            items.Add("pqconcessionqty");
            items.Add("pqconcessionfloatqty");
            items.Add("pqrejectqty");
            items.Add("pqrejectfloatqty");
            items.Add("cgqty");
            items.Add("cgfloatqty");
            items.Add("rbjsqty");
            items.Add("rbjsfloatqty");

            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Returns the same title as the PageTitle in GetPageInfo.
        /// </summary>
        public override string reportName()
        {
            return "采购送检明细表";
        }
    }
}
