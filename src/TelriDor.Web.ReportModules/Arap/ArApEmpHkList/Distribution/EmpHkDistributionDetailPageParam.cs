/*
 * Carries the filter values for the distribution detail page. OperatorID is seeded from
 * SessionManager.EID in the constructor. The page uses StartDate and EndDate directly as its
 * default dates.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Distribution
{
    [Serializable]
    public class EmpHkDistributionDetailPageParam : PageBaseParams
    {
        public EmpHkDistributionDetailPageParam()
        {
            OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public string BillTypes { get; set; }
        public int CID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int BID { get; set; }
        public string SIDS { get; set; }
        public int EID { get; set; }

    }
}
