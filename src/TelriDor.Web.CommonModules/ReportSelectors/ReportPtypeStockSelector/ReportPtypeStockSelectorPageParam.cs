/*
 * Parameters for the stock-type selector; Filter starts as an empty string.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeStockSelector
{
    [System.Serializable]
    public class ReportPtypeStockSelectorPageParam : PageBaseParams
    {
        public ReportPtypeStockSelectorPageParam()
        {
            Filter = string.Empty;
        }
        public string Filter { get; set; }

        public bool IfMult { get; set; }
    }
}
