/*
 * Builds the production QC summary report page. The controller puts the bill type, the double-unit
 * setting, default dates, permissions and a query provider into Context. The parameter class holds
 * the filters plus the summary dimension PQType (1 by item, 2 by barcode), the statistic mode
 * PQStatistics and an optional pass-rate range. The provider normalizes dates, then calls
 * Web_SelfMadeQcBillSumReport. It returns an empty table without touching the database until a
 * statistic mode of 1 or more is chosen. Unlike the detail search provider, its AddSummaryItems
 * does not call the base method.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCBill.SearchSelfMadeQcBillSum
{
    public class SearchSelfMadeQcBillSum : ReportBaseController<SelfMadeQcBillSumReportPageParam>, IGridConfigColumns
    {
        public override void Initialize()
        {
            pageParams.BillType = (int)BillType.SELFMADE_QCBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            // Lets the page know whether the double-unit setting is on.
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADE_QC_SUM_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SELFMADE_QC_SUM_EXPORT;
            // Puts the QC detail search permission into Context under this key.
            Context["SearchQCDeteil"] = LimitSetting.LIMIT_SELFMADE_QC_DETAIL_SEARCH;
            Context["SelfMadeQCList"] = new SelfMadeQcBillSumReportQueryDataProvider(pageParams);
            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SELFMADE_QC_SUM_SEARCH",
                PageTitle = "生产质检汇总表"
            };
        }
    }

    #region 生产质检汇总表QueryParams

    [Serializable]
    public class SelfMadeQcBillSumReportPageParam : PageBaseParams
    {
        public int OperatorID { get; set; }
        public int BillType { get; set; }
        public long BillNumberID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        
        //单据状态
        public int SID { get; set; } = 2;
        public string SIDs { get; set; }
        public string BillCode { get; set; }
        public string OrderBillCode { get; set; }
        public string PQSendBillCode { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string WIDs { get; set; }
        public string StockTypeIds { get; set; }
        public string PTypeIDs { get; set; }
        public string PIDs { get; set; }
        public string BrandIDs { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }


        //汇总维度	PQType	1品种，2条码	INT
        public int PQType { get; set; }

        //统计方式	PQStatistics	1数量，2基本数量，3重量	INT
        public int PQStatistics { get; set; }

        //合格率区间	MaxPassRate， MinPassRate	MaxPassRate为上限，MinPassRate为下限	DECIMAL
        public decimal? MinPassRate { get; set; }
        /// <summary>
        /// Both bounds are nullable and are passed without the empty-string substitution used for
        /// text filters. An unset bound therefore reaches the procedure as null.
        /// </summary>
        public decimal? MaxPassRate { get; set; }

        //IsSkipFirstSearch	true 跳过首次查询	bool
        public bool IsSkipFirstSearch { get; set; } = true;
    }
    #endregion

    #region 生产质检汇总表QueryDataProvider

    [Serializable]
    public class SelfMadeQcBillSumReportQueryDataProvider : MemoryDataProviderBase<SelfMadeQcBillSumReportPageParam>
    {
        public SelfMadeQcBillSumReportQueryDataProvider(SelfMadeQcBillSumReportPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }
        protected override System.Data.DataTable Query()
        {
            // PQStatistics defaults to 0, so a fresh or unfilled page gets an empty table and no
            // database call.
            if (queryParams.PQStatistics < 1)
            {
                return new System.Data.DataTable();
            }
            var sqlPars = new SqlDbParameters();
            // The operator ID comes from the session, as in the detail search.
            sqlPars.Add("@OperatorID", SessionManager.EID);
            sqlPars.Add("@BillType", queryParams.BillType);
            sqlPars.Add("@BillDateEnd", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            sqlPars.Add("@BillDateStart", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            sqlPars.Add("@WIDs", queryParams.WIDs.IsNullOrEmpty() ? "" : queryParams.WIDs);
            sqlPars.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            sqlPars.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            sqlPars.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            sqlPars.Add("@BrandIDs", queryParams.BrandIDs.IsNullOrEmpty() ? "" : queryParams.BrandIDs);
            sqlPars.Add("@PTypeIDs", queryParams.PTypeIDs.IsNullOrEmpty() ? "" : queryParams.PTypeIDs);
            sqlPars.Add("@StockTypeIds", queryParams.StockTypeIds.IsNullOrEmpty() ? "" : queryParams.StockTypeIds);
            // As in the detail search, the single SID value is sent under the @SIDs name.
            sqlPars.Add("@SIDs", queryParams.SID);
            sqlPars.Add("@PQStatistics", queryParams.PQStatistics);
            sqlPars.Add("@PQType", queryParams.PQType);
            sqlPars.Add("@MaxPassRate", queryParams.MaxPassRate);
            sqlPars.Add("@MinPassRate", queryParams.MinPassRate);
            // The context exists only for this call and is disposed after the table is returned.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return db.QueryDataTable("Web_SelfMadeQcBillSumReport", sqlPars, null, null, System.Data.CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(SelfMadeQcBillSumReportPageParam argument)
        {
            // A null argument leaves the existing parameters in place.
            if (argument == null)
            {
                return;
            }
            this.queryParams = argument;
            if (!string.IsNullOrEmpty(this.queryParams.StartDate))
            {
                // Both dates are trimmed to yyyy-MM-dd. Unparseable text throws FormatException.
                this.queryParams.StartDate = Convert.ToDateTime(this.queryParams.StartDate).ToString("yyyy-MM-dd");
            }
            if (!string.IsNullOrEmpty(this.queryParams.EndDate))
            {
                this.queryParams.EndDate = Convert.ToDateTime(this.queryParams.EndDate).ToString("yyyy-MM-dd");
            }
        }
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            // Totals are requested for these eight quantity columns. The base AddSummaryItems is
            // not called here.
            items.Add("pqqty");
            items.Add("pqfloatqty");
            items.Add("pcqty");
            items.Add("pcfloatqty");
            items.Add("pcqualifiedqty");
            items.Add("pcqualifiedfloatqty");
            items.Add("pcfailqty");
            items.Add("pcfailfloatqty");
        }
    }

    #endregion
}
