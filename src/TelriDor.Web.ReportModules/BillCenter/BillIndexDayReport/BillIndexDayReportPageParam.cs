/*
 * Holds the filters, ordering flags and operator id that BillIndexDayReportDataProvider sends to
 * Gp_QueryBillIndexDay.
 */
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using TelriDor.Web.CoreModules;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexDayReport
{
    [System.Serializable]
    public class BillIndexDayReportPageParam : PageBaseParams
    {

        public BillIndexDayReportPageParam()
        {
            // OperatorID comes from SessionManager.EID at construction. The provider's
            // SetQueryParams does not copy it, so it keeps this session value.
            this.OperatorID = SessionManager.EID;
        }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string PIDs { get; set; }
        public string PCIDs { get; set; }
        public string BIDs { get; set; }
        public string EIDs { get; set; }
        public string KIDs { get; set; }
        public string SIDs { get; set; }
        public string MakerCode { get; set; }
        public string MakerName { get; set; }
        public int OperatorID { get; set; }
        public string BillTypes { get; set; }
        public string Dx { get; set; }
        public int Flag { get; set; }
        public int ShowSerial { get; set; }
    }
}
