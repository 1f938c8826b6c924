/*
 * Parameters for the unit selector: the product id, a type that selects how prices and barcodes
 * are returned, and the operator taken from the session at construction.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeUnitSelector
{
    [System.Serializable]
    public class ReportPtypeUnitSelectorPageParam : PageBaseParams
    {
        public ReportPtypeUnitSelectorPageParam()
        {
            OperatorId =SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public int PID { get; set; }

        public int Type { get; set; }
    }
}
