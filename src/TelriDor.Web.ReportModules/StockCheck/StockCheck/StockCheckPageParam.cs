/*
 * Holds the filters for a stock-check page: a date range, scope identifiers, user and name
 * filters, and nullable switches whose null state means "not set". The constructor presets
 * OperatorId from SessionManager.EID, so each new instance starts tied to the current session's
 * operator.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.StockCheck.StockCheck

{
    [Serializable]
    public class StockCheckPageParam : PageBaseParams
    {
        public StockCheckPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string BillType { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int? ScID { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string StockTypeID { get; set; }
        public int? Type { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Sid { get; set; }
        public string Kid { get; set; }
        public int? ifwx { get; set; }
        public int? ifserialcheck { get; set; }
    }

}
