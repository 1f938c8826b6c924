/*
 * Holds the serializable filter values for the line report. OperatorID is taken from the session
 * at construction, and the rest are plain strings and integers read by the controller and the data
 * provider.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Line
{
    [Serializable]
    public class ArApDwHkListLinePageParam : PageBaseParams
    {
        /// <summary>
        /// Each new instance records the current session's EID as OperatorID.
        /// </summary>
        public ArApDwHkListLinePageParam()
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

        /// <summary>
        /// TypeId is a string here, while the distribution parameter classes use integer IDs.
        /// </summary>
        public string TypeId { get; set; }

        public string BTypeCode { get; set; }

        public string BTypeName { get; set; }

        public string CStartDate { get; set; }

        public string CEndDate { get; set; }
    }
}
