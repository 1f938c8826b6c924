/*
 * Holds the serializable filter values for the distribution report. The constructor stamps
 * OperatorID from the session, and BFullName is carried for display on the page while the other
 * fields feed the query.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Distribution
{
    [Serializable]
    public class DwHkDistributionPageParam : PageBaseParams
    {
        public DwHkDistributionPageParam()
        {
            this.OperatorID = TelriDor.Web.SessionManager.EID;
        }

        public int OperatorID { get; set; }

        public string BillTypes { get; set; }

        public int CID { get; set; }
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string EIDS { get; set; }

        public string SIDS { get; set; }

        public int BID { get; set; }

        /// <summary>
        /// Read by the controller for Context["bfullname"]; the data provider does not send it to
        /// the database.
        /// </summary>
        public string BFullName { get; set; }
    }
}
