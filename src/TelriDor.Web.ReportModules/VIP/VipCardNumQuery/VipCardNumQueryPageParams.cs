/*
 * Serializable filters for the VIP card count query. OperatorID defaults to the session EID, and
 * the dates and EID are passed as text.
 */
using System;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.VIP.VipCardNumQuery
{
    [Serializable]
    public class VipCardNumQueryPageParams : PageBaseParams
    {
        public int OperatorID { get; set; } = SessionManager.EID;
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string EID { get; set; }
    }
}
