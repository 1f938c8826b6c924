/*
 * Holds the filters for the combined sales statistics report, which the statistics data provider
 * passes to its stored procedure as parameters of the same names.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.CombinedSales
{
    [Serializable]
    public class CombinedSalesStatisticsPageParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// 操作员id
        /// </summary>
        public int OperatorID { get; set; } = SessionManager.EID;
        public string SID { get; set; }
        public string PID { get; set; }
        public string BID { get; set; }
        public string DealBID { get; set; }
        public string EID { get; set; }
        public string KID { get; set; }
        public string AID { get; set; }
        public string DID { get; set; }
        public string BillType { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        public bool chkDiscountQuery { get; set; }
        public bool chkPe { get; set; }
        public bool chkDx { get; set; }

    }
}
