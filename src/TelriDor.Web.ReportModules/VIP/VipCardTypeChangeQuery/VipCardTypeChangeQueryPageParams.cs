/*
 * Serializable filters for the VIP card type change query. OperatorID defaults to the session EID,
 * and the text filters are sent as empty strings when unset.
 */
using System;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.VIP.VipCardTypeChangeQuery
{
    [Serializable]
    public class VipCardTypeChangeQueryPageParams : PageBaseParams
    {
        public int OperatorID { get; set; } = SessionManager.EID;
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string VipCardID { get; set; }
        public string BID { get; set; }
        public string Comment { get; set; }
        public string OperatStyle { get; set; }
      
    }
}
