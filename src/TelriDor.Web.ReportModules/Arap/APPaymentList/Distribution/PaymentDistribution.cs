/*
 * Holds the page parameters, two report controllers and a data provider for a payment-distribution
 * report and its detail view. Each controller's Initialize runs the base setup first. It then
 * copies the dates and permission or config flags into Context, and stores a data provider built
 * from its page parameters under a data-source key. The provider's SetQueryParams refreshes the
 * dates and BID from an incoming argument. Query then packs the query parameters into a
 * SqlDbParameters set and runs the stored procedure Web_BType_Payment_Distribute, returning its
 * table unchanged.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Distribution
{
    /// <summary>
    /// Serializable parameter set for the detail page.
    /// </summary>
    [Serializable]
    public class PaymentDistributionDetailPageParam : PageBaseParams
    {
        public PaymentDistributionDetailPageParam()
        {
            // Each new instance starts with the current session's EID as operator; the public
            // setter lets a caller replace it afterwards.
            this.OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public String BillTypes { get; set; }
        public int CID { get; set; }
        public String StartDate { get; set; }
        public String EndDate { get; set; }
        public int BID { get; set; }
        public String SIDS { get; set; }
        public int EID { get; set; }
    }
    public class PaymentDistribution : ReportBaseController<PaymentDistributionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The report's date range is passed straight through from the page parameters to the
            // view.
            this.Context["startdate"] = this.pageParams.StartDate;
            this.Context["enddate"] = this.pageParams.EndDate;
            this.Context["bfullname"] = this.pageParams.BFullName;
            // The print and export flags come from the bank-payment limit settings, while the
            // detail page reads a different pair.
            this.Context["isprint"] = TelriDor.Web.Config.LimitSetting.LIMIT_BTYPEBANKPAYMONEY_PRINT;
            this.Context["isexport"] = TelriDor.Web.Config.LimitSetting.LIMIT_BTYPEBANKPAYMONEY_EXPORT;
            this.Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            // The provider is built from this page's parameters, so it must come after
            // base.Initialize has set pageParams.
            this.Context["DwHkFxFbDataSource"] = new PaymentDistributionDataProvider(this.pageParams);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() 
            {
                PageTitle = "结算单位付款分布"
                
            };
        }
        
    }
    [Serializable]
    public class PaymentDistributionDataProvider : MemoryDataProviderBase<PaymentDistributionPageParam>
    {
        /// <summary>
        /// Every instance passes the session connection string, the argument and false to the base.
        /// </summary>
        public PaymentDistributionDataProvider(PaymentDistributionPageParam argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false) { }

        /// <summary>
        /// Every parameter is named after the stored procedure's arguments; string values go
        /// through AsEmptyIfNull first.
        /// </summary>
        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters dbParam = new TelriDor.DbConnection.SqlDbParameters(); 
            dbParam.Add("@OperatorID", this.queryParams.OperatorID);
            dbParam.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            dbParam.Add("@CID", queryParams.CID);
            dbParam.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            dbParam.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            dbParam.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
            dbParam.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            dbParam.Add("@BId", queryParams.BID); 
            
           
            // The context is created for this one call and disposed by the using block once the
            // table has been read.
            using (TelriDor.DbConnection.IDbContext ctx = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var dt = ctx.QueryDataTable("Web_BType_Payment_Distribute", dbParam, null, null, CommandType.StoredProcedure);
                return dt;
            }
        }
        /// <summary>
        /// Only StartDate, EndDate and BID are refreshed here; every other query parameter keeps
        /// its existing value.
        /// </summary>
        public override void SetQueryParams(PaymentDistributionPageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            this.queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            this.queryParams.BID = argument.BID;
        }
        /// <summary>
        /// The report totals cover just these two columns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("sum_total");
            items.Add("nsum_total");
        }

    }
    public class PaymentDistributionDetail : ReportBaseController<PaymentDistributionDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["startdate"] = this.pageParams.StartDate;
            this.Context["enddate"] = this.pageParams.EndDate;
            this.Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            this.Context["isprint"] = TelriDor.Web.Config.LimitSetting.LIMIT_BTYPEBANKMONEY_PRINT;
            this.Context["isexport"] = TelriDor.Web.Config.LimitSetting.LIMIT_BTYPEBANKMONEY_EXPORT;
            this.Context["DwHkFxFbDetailDataSource"] = new PaymentDistributionDetailDataProvider(this.pageParams);
        }
        /// <summary>
        /// WebMethod exposes this to Ajax callers, which hand over a bill type and get back the
        /// load URL from SelectorUtilsService.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() 
            {
                PageTitle = "结算单位付款分布明细"
                
            };
        }

    }
}
