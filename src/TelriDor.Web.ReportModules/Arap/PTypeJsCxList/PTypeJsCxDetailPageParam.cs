/*
 * Holds the filters for the goods settlement detail report. The class is serializable and is the
 * parameter type that PTypeJsCxDetailDataProvider keeps as queryParams. Each new instance starts
 * with OperatorId set to the current session's EID.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.PTypeJsCxList
{
    [Serializable]
    public class PTypeJsCxDetailPageParam : PageBaseParams
    {
        public PTypeJsCxDetailPageParam()
        {
            // SetQueryParams later overwrites this default with the incoming argument's
            // OperatorId.
            OperatorId = SessionManager.EID;
        }

        public Int32 OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public int? Cid { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string GBTypeId { get; set; }
        public string Kid { get; set; }
        public string Did { get; set; }
        public string Pid { get; set; }
        public string BillCode { get; set; }
        public string BillType { get; set; }
        public int? CID { get; set; }
        public int? IncludeInit { get; set; }
        public int QueryType { get; set; }
        public int Type { get; set; }
    }
}
