/*
 * Carries the summary page's filters between requests. The constructor fills OperatorId from the
 * session EID, and Flag and ifserialcheck are nullable so the data provider can substitute its
 * defaults when they are unset.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    [Serializable]
    public class SubStockCheckHzPageParam : PageBaseParams
    {
        public SubStockCheckHzPageParam()
        {
            OperatorId = SessionManager.EID;            
        }

        public int OperatorId { get; set; }
        public string BillType { get; set; }        
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Sid { get; set; }
        public string DealBID { get; set; }
        public string BFullName { get; set; }
        public int? Flag { get; set; }
        public int? ifserialcheck { get; set; }

    }

}
