/*
 * Serializable filter values for the VIP business detail report. OperatorID defaults to the
 * session's EID, and the other values go straight into procedure parameters.
 */
using System;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.VIP.VipBusinessDetail
{
    [Serializable]
    public class VipBusinessDetailPageParams : PageBaseParams
    {
        /// <summary>
        /// The initializer runs when the object is constructed, capturing the session EID at that
        /// moment.
        /// </summary>
        public int OperatorID { get; set; } = SessionManager.EID;
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string VipCardID { get; set; }
        public int VipCardTypeid { get; set; }
        public string BillType { get; set; }
        public string SID { get; set; }
        public string EID { get; set; }
    }
}
