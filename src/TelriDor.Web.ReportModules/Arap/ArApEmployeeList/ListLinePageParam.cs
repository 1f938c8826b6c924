/*
 * Serializable filter set for ListLineDataProvider. The constructor sets OperatorId from
 * SessionManager.EID, and the provider's SetQueryParams copies every field except Option. Nullable
 * ints stay null unless the page supplies them.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    [Serializable]
    public class ListLinePageParam : PageBaseParams
    {
        public ListLinePageParam()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public string BId { get; set; }
        public int? Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public string Did { get; set; }
        public string Cid { get; set; }
        public int? Unit { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int? EtypeFlag { get; set; }
        public string Bhys { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? ShowZero { get; set; }
        public int? Ntype { get; set; }
    }
}
