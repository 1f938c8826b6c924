/*
 * Serializable filters for the VIP sales statistics report. OperatorID defaults to the session
 * EID, the ID filters are text, and empty filters are sent to the procedure as empty strings.
 */
using System;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.VIP.VipSaleQuery
{
    [Serializable]
    public class VipSaleQueryPageParams : PageBaseParams
    {
        /// <summary>
        /// Captured from the session when the object is constructed.
        /// </summary>
        public int OperatorID { get; set; } = SessionManager.EID;
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string VipCardID { get; set; }
        public string SID { get; set; }//商店ID
        public string PID { get; set; }//供应商ID
        public string EID { get; set; }//职员ID
        public string DID { get; set; }//部门ID
        public string BillType { get; set; }

    }
}
