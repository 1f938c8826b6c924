/*
 * Sets up the sales cost analysis page and its data. The constructor loads column rights under the
 * "saleOrder" key. Initialize places a SaleCostAnalysisDataProvider under the Context key
 * SaleCostCxDataSource with current-month default dates, and GetLoadUrl resolves bill load URLs
 * for the client. The provider sends the filter fields of SaleCostAnalysisPageParams, with the
 * operator ID taken from the session, to the stored procedure Web_SaleCostList and returns its
 * table unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.SaleCostAnalysis
{
    public class SaleCostAnalysis : ReportBaseController<SaleCostAnalysisPageParams>
    {
        public IPublicAppService PublicAppService { get; }

        public SaleCostAnalysis() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Rights are read for the current EID under "saleOrder", a different key from the
            // free-item reports.
            this.DtColumns = PublicAppService.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }
        public override void Initialize()
        {
            base.Initialize();
            // Fixed to false here, whereas the free-item line report reads it from
            // UserConfigSetting.IfSType.
            this.Context["stype"] = false;
            this.Context["SaleCostCxDataSource"] = new SaleCostAnalysisDataProvider(this.pageParams);
            // These defaults span the first day of the current month to today; they are page
            // values only, and the dates sent to the procedure come from queryParams.
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
        }

        [WebMethod]
        public CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SALE_COST_ASSAY",
                PageTitle = "销售成本分析"
            };
        }
    }

    [Serializable]
    public class SaleCostAnalysisDataProvider
        : MemoryDataProviderBase<SaleCostAnalysisPageParams>
    {
        protected override System.Data.DataTable Query()
        {
            // Unlike the free-item report, @sid is taken from the page parameters, and @RepMode
            // and @Billnumberid pass whatever the caller set.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@startdate", this.queryParams.StartDate);
            parameters.Add("@enddate", this.queryParams.EndDate);
            parameters.Add("@BillCode", this.queryParams.BillCode);
            parameters.Add("@Bid", this.queryParams.Bid);
            parameters.Add("@Eid", this.queryParams.Eid);
            parameters.Add("@Kid", this.queryParams.Kid);
            parameters.Add("@Billtype", this.queryParams.BillType);
            parameters.Add("@RepMode", this.queryParams.RepMode);
            parameters.Add("@Billnumberid", this.queryParams.BillNumberID);
            parameters.Add("@sid", this.queryParams.Sid);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return dbContext.QueryDataTable(
                    "Web_SaleCostList",
                    parameters);
            }
        }

        public SaleCostAnalysisDataProvider(SaleCostAnalysisPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        /// <summary>
        /// Swaps in a new parameter object, which later queries then use.
        /// </summary>
        public override void SetQueryParams(SaleCostAnalysisPageParams argument)
        {
            this.queryParams = argument;
        }
    }

    [Serializable]
    public class SaleCostAnalysisPageParams : PageBaseParams
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string BillCode { get; set; }

        public string Bid { get; set; }

        public string Eid { get; set; }

        public string Kid { get; set; }

        public string BillType { get; set; }

        public string RepMode { get; set; }

        /// <summary>
        /// A long, so an unset bill number is sent as 0.
        /// </summary>
        public long BillNumberID { get; set; }

        public string Sid { get; set; }
    }
}
