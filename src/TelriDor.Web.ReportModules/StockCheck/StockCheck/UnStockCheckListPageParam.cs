/*
 * Holds the filters for the unchecked-stock list. The constructor presets OperatorId from the
 * session EID. Its dates are DateTime values rather than strings, so an unset date reads as
 * DateTime.MinValue instead of null.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.StockCheck.StockCheck
{
    [Serializable]
    public class UnStockCheckListPageParam : PageBaseParams
    {
        public UnStockCheckListPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Pid { get; set; }
        public string Kid { get; set; }
        public int? Range { get; set; }
        public int? Type { get; set; }
        public int? Pf { get; set; }
        public string stockname { get; set; }
        public string fullname { get; set; }
    }
    
}
