/*
 * Carries the filter values for the distribution report. OperatorID is seeded from
 * SessionManager.EID in the constructor. BIDS and SIDS are strings that the provider sends as
 * empty when null, and EID selects the employee.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Distribution
{
    [Serializable]
    public class EmpHkDistributionPageParam : PageBaseParams
    {
        public EmpHkDistributionPageParam()
        {
            OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public string BillTypes { get; set; }
        public int CID { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string BIDS { get; set; }
        public string SIDS { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
    }
}
