/*
 * Query conditions for the business daily report, passed to the stored procedure by
 * BusinessDailyDataProvider. The string filters are sent as empty strings when null. BillType also
 * decides summary masking there, so a comma list like "11,34" is matched token by token.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDaily
{
    /// <summary>
    /// 经营日报的查询条件
    /// </summary>
    [Serializable]
    public class BusinessDailyPageParam : DiyConditionPageBasePamras
    {

        public string BillType { get; set; } 

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string BillCode { get; set; }

        public string SIDS { get; set; }

        public string DealBIDS { get; set; }

        public string BIDS { get; set; }

        public string EIDS { get; set; }

        public string KIDS { get; set; }

        public string DIDS { get; set; }

        public string PIDS { get; set; }

        public string PtypeIDS { get; set; }

        public string BrandIDS { get; set; }

        public string StockTypeIDS { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Nullable so that only an explicit true skips the query; a missing value runs it.
        /// </summary>
        public bool? IsFirst { get; set; }

        public string Maker { get; set; }

        /// <summary>
        /// This and the other int flags are passed to the procedure as they are.
        /// </summary>
        public int IncludePass { get; set; }

        public int IncludeDraft { get; set; }

        public int ShowPreferenceMoney { get; set; }
        
        public int ShowSerial { get; set; }

        public string WIDS { get; set; }
    }
}
