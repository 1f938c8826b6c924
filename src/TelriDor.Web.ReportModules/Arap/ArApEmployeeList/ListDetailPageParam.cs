/*
 * Serializable parameter set for a detail query. The constructor fills OperatorId from
 * SessionManager.EID. The nullable ints stay null until the page supplies them, so an unset option
 * differs from zero.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    [Serializable]
    public class ListDetailPageParam : PageBaseParams
    {
        public ListDetailPageParam()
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
        /// <summary>
        /// Unlike the nullable options, ShowRedWord is a plain int and defaults to 0.
        /// </summary>
        public int ShowRedWord { get; set; }
    }
}
