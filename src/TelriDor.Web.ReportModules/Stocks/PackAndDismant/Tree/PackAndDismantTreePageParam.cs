/*
 * Holds the tree report's filters. PIDs, PCIDs and BrandIDs feed the procedure's multi-id
 * parameters, an empty Parid falls back to the provider's default, and UnitConvert starts as "3"
 * unless set.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Tree
{
    [Serializable]
    public class PackAndDismantTreePageParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string SID { get; set; }
        public string PIDs { get; set; }
        public string Parid { get; set; }
        public string PCIDs { get; set; }
        public string BrandIDs { get; set; }
        public string KInID { get; set; }
        public string KOutID { get; set; }
        public string Comment { get; set; }
        public int IncludeDraft { get; set; }
        public string UnitConvert { get; set; } = "3";
    }
}
