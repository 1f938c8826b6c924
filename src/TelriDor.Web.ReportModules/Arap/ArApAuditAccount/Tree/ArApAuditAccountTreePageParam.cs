/*
 * Serializable query parameters for the tree reconciliation report, passed whole into its data
 * provider: a date range, several id filters, a currency CID and an invoice flag.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.Tree
{
    [Serializable]
    public class ArApAuditAccountTreePageParam : PageBaseParams
    {
        public ArApAuditAccountTreePageParam()
        {
            // The session's EID is read once, when the object is constructed; it is not re-read
            // from the session afterwards.
            this.OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorId { get; set; }
        public string Parid { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 截止日期
        /// </summary>
        public string EndDate { get; set; }

        public int BID { get; set; }

        public string EIDs { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        public string AreaIDs { get; set; }

        public string SID { get; set; }

        /// <summary>
        /// The default of 0 selects the synthetic first entry of the controller's currency list.
        /// </summary>
        public int CID { get; set; }

        public bool QueryInvoice { get; set; }
    }
}
