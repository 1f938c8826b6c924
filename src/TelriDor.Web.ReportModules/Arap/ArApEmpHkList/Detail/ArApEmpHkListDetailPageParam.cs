/*
 * Carries the filter values for the employee detail report. The constructor seeds OperatorID from
 * SessionManager.EID. efullname is passed through to the page Context, and the other fields feed
 * the stored-procedure parameters.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Detail
{
    [Serializable]
    public class ArApEmpHkListDetailPageParam : PageBaseParams
    {
        public ArApEmpHkListDetailPageParam()
        {
            OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public string BillTypes { get; set; }
        public int CID { get; set; }
        public string StartDate { get; set; }
        public string efullname { get; set; }
        public string EndDate { get; set; }
        public string BIDS { get; set; }
        public string SIDS { get; set; }
        public int EID { get; set; }

    }
}
