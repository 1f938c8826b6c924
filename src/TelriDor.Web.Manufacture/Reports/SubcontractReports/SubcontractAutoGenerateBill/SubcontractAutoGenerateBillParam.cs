/*
 * Carries the bill type and source page ID that SubcontractAutoGenerateBill reads during
 * Initialize.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractAutoGenerateBill
{
    [Serializable]
    public class SubcontractAutoGenerateBillParam : PageBaseParams
    {
        /// <summary>
        /// Compared against the BillType enum values and against 727 in the controller.
        /// </summary>
        public int BillType
        {
            get;
            set;
        }

        public string PageID
        {
            get;
            set;
        }
    }
}
