/*
 * Carries the filter values for the tree report. The constructor seeds OperatorID from
 * SessionManager.EID, and the other fields are filled by the page and controller. String fields
 * may stay null, which the data provider turns into empty strings before querying.
 */
using TelriDor.Web.Core.Pages;
using System;
namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Tree
{
    [Serializable]
    public class ArApDwHkListTreePageParam : PageBaseParams
    {
        public ArApDwHkListTreePageParam()
        {
            OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        public string BillTypes { get; set; }
        public int CID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int BID { get; set; }
        public string SIDS { get; set; }
        public string EIDS { get; set; }
        public string ParID { get; set; }
        public string CStartDate { get; set; }
        public string CEndDate { get; set; }
    }
}
