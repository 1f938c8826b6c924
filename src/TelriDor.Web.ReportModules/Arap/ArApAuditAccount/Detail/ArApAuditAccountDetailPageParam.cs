/*
 * Serializable filter object for the audit account detail query, passed whole to the provider's
 * SetQueryParams. The constructor seeds OperatorId from the session, and Query sends it as
 * @OperatorId.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Detail
{
    [Serializable]
    public class ArApAuditAccountDetailPageParam: PageBaseParams
    {
        public ArApAuditAccountDetailPageParam()
        {
            this.OperatorId = SessionManager.EID; 
        }


        public int OperatorId { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string BID { get; set; }

        /// <summary>
        /// BFullName, SFullName and CFullName are not sent to the procedure; only the matching ids
        /// are.
        /// </summary>
        public string BFullName { get; set; }

        public string SID { get; set; }

        public string SFullName { get; set; }

        public int CID { get; set; }

        public string CFullName { get; set; }

        public bool QueryInvoice { get; set; }

        public bool IsDetail { get; set; }

        public string BillType { get; set; }

        /// <summary>
        /// The values "P" and "A" make GetDataTableTB leave rows with an empty billcode untouched
        /// and skip them in the balance.
        /// </summary>
        public string WhichDetail { get; set; }

        public bool IsShowAll { get; set; }

        public bool IsAccountDate { get; set; }
        public int RedWord { get; set; }
    } 
}
