/*
 * Serializable filter set with the same core fields as the line and detail parameters, plus rise
 * and line. OperatorId is set from SessionManager.EID on construction; line is a plain int that
 * defaults to 0, while rise is nullable.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    [Serializable]
    public class ListTreePageParam : PageBaseParams
    {
        public ListTreePageParam()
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
        public string Bhys { get; set; }
        public int? EtypeFlag { get; set; }
        public int? NType { get; set; }
        public int? rise { get; set; }
        public int line { get; set; }
    }
}
