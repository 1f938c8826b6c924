/*
 * Holds the serializable filter values for the distribution detail report. OperatorID is filled
 * from the session when an instance is built, and the rest are plain settable properties.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Distribution
{
    [Serializable]
    public class DwHkDistributionDetailPageParam : PageBaseParams
    {
        /// <summary>
        /// The operator is captured once, from SessionManager.EID, at the time the object is
        /// constructed.
        /// </summary>
        public DwHkDistributionDetailPageParam()
        {
            this.OperatorID = TelriDor.Web.SessionManager.EID;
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
