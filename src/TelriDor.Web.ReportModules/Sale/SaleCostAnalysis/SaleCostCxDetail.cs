/*
 * Sets up the sales cost detail page. Initialize puts the user's detail row count, a
 * SaleCostCxDetailDataProvider, default dates, and cost-price and branch flags into Context. The
 * provider sends the page parameters to the stored procedure Web_SaleCost with the report mode
 * fixed, and returns the resulting table as is.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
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
    public class SaleCostCxDetail : ParamsPagerController<SaleCostCxDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            this.Context["SaleCostCxMxDataSource"] = new SaleCostCxDetailDataProvider(this.pageParams);
            // The default start date is the month-processing date from StypeMonthProcSetting
            // rather than the first of the month used by the analysis page; the end date is today.
            this.Context["startdate"] = StypeMonthProcSetting.MonthProcDate;
            this.Context["enddate"] =UserConfigSetting.NowDate;
            // Users with LIMIT_CHECKCOSTPRICE get an empty string, and all others get the mask
            // "****".
            this.Context["showCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            this.Context["IfStype"] = UserConfigSetting.IfSType;
        }
    }

    [Serializable]
    public class SaleCostCxDetailPageParams : PageBaseParams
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
        /// Int64, so an unset bill number is sent as 0.
        /// </summary>
        public Int64 BillNumberID { get; set; }
        //单位选择 0按数量底单位 1按基本单位  2按数量可换算 数量大单位

        public decimal QtyType { get; set; }
    }

    [Serializable]
    public class SaleCostCxDetailDataProvider : MemoryDataProviderBase<SaleCostCxDetailPageParams>
    {
        protected override System.Data.DataTable Query()
        {
            // The operator ID comes from the session; every other argument except the fixed mode
            // comes from queryParams.
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@startdate", this.queryParams.StartDate);
            parameters.Add("@enddate", this.queryParams.EndDate);
            parameters.Add("@BillCode", this.queryParams.BillCode);
            parameters.Add("@Bid", this.queryParams.Bid);
            parameters.Add("@Eid", this.queryParams.Eid);
            parameters.Add("@Kid", this.queryParams.Kid);
            parameters.Add("@Billtype", this.queryParams.BillType);
            // RepMode is always sent as "2" here; the RepMode property of the parameters is not
            // read.
            parameters.Add("@RepMode", "2");
            parameters.Add("@Billnumberid", this.queryParams.BillNumberID);
            parameters.Add("@Qtytype", this.queryParams.QtyType);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return dbContext.QueryDataTable(
                    "Web_SaleCost",
                    parameters);
            }
        }

        public SaleCostCxDetailDataProvider(SaleCostCxDetailPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        /// <summary>
        /// Replaces the parameter object, so the next Query uses its values.
        /// </summary>
        public override void SetQueryParams(SaleCostCxDetailPageParams argument)
        {
            this.queryParams = argument;
        }
    }
}
