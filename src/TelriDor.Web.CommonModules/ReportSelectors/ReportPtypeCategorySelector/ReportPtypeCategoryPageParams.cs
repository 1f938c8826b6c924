/*
 * Parameters for the category selector; OperatorID is taken from the session when the object is
 * created, and the string fields start empty.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeCategorySelector
{
    [System.Serializable]
    public class ReportPtypeCategoryPageParams : PageBaseParams
    {
        public bool IfMult { get; set; }

        public int OperatorID { get; set; } = SessionManager.EID;

        public string Filter { get; set; } = string.Empty;

        public string TypeID { get; set; } = string.Empty;

        public string PtypeID { get; set; } = string.Empty;
    }
}
