/*
 * Defines the subcontract QC summary report page and its filter parameters. Initialize forces the
 * QC bill type and puts the user's double-unit setting, the default dates and the print, export
 * and detail-search permissions into Context. It then builds
 * SubcontractQcBillSumReportQueryDataProvider from the page parameters before base.Initialize
 * runs. SubcontractQcBillSumReportPageParam carries the filters the provider turns into procedure
 * parameters, including a pass-rate range and the PQType and PQStatistics values.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractQCBill.SearchSubcontractQcBillSum
{
    public class SearchSubcontractQcBillSum : ReportBaseController<SubcontractQcBillSumReportPageParam>,
        IGridConfigColumns
    {
        public override void Initialize()
        {
            // The summary report is fixed to subcontract QC bills (SUBCONTRACT_QCBILL_VCHTYPE), whatever the client sends.
            pageParams.BillType = (int) BillType.SUBCONTRACT_QCBILL_VCHTYPE;
            Context["billtype"] = pageParams.BillType;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACT_QC_SUM_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACT_QC_SUM_EXPORT;
            Context["SearchQCDeteil"] = LimitSetting.LIMIT_SUBCONTRACT_QC_DETAIL_SEARCH;
            // Built after BillType is set, so the provider is constructed from the final page
            // parameters; base.Initialize follows.
            Context["SubcontractQCList"] =
                new SubcontractQcBillSumReportQueryDataProvider(pageParams);
            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SUBCONTRACT_QC_SUM_SEARCH",
                PageTitle = "委外质检汇总表"
            };
        }
    }

    /// <summary>
    /// Every field here is read by SubcontractQcBillSumReportQueryDataProvider.Query, and string
    /// filters left null or empty are sent as empty strings.
    /// </summary>
    [Serializable]
    public class SubcontractQcBillSumReportPageParam : PageBaseParams
    {
        public int OperatorID
        {
            get;
            set;
        }

        public int BillType
        {
            get;
            set;
        }

        /// <summary>
        /// Hides the base class's BillNumberID with a long; access through a PageBaseParams
        /// reference reaches the base member.
        /// </summary>
        public new long BillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// Held as text; the provider's SetQueryParams rewrites non-empty values as yyyy-MM-dd.
        /// </summary>
        public string StartDate
        {
            get;
            set;
        }

        public string EndDate
        {
            get;
            set;
        }

        public string SIDs
        {
            get;
            set;
        }

        public string BillCode
        {
            get;
            set;
        }

        public string OrderBillCode
        {
            get;
            set;
        }

        public string PQSendBillCode
        {
            get;
            set;
        }

        public string EIDs
        {
            get;
            set;
        }

        public string DIDs
        {
            get;
            set;
        }

        public string DealBids
        {
            get;
            set;
        }

        public string StockTypeIds
        {
            get;
            set;
        }

        public string PTypeIDs
        {
            get;
            set;
        }

        public string PIDs
        {
            get;
            set;
        }

        public string BrandIDs
        {
            get;
            set;
        }

        public string Comment
        {
            get;
            set;
        }

        public string Explain
        {
            get;
            set;
        }

        public int PQType
        {
            get;
            set;
        }

        public int PQStatistics
        {
            get;
            set;
        }

        /// <summary>
        /// Both bounds are nullable and are sent to the procedure as given, without the
        /// empty-string defaulting the text filters get.
        /// </summary>
        public decimal? MinPassRate { get; set; }

        public decimal? MaxPassRate { get; set; }
        /// <summary>
        /// Passed to the provider's base constructor; defaults to true.
        /// </summary>
        public bool IsSkipFirstSearch { get; set; }=true;

        public int SID
        {
            get;
            set;
        }=2;
    }
}
