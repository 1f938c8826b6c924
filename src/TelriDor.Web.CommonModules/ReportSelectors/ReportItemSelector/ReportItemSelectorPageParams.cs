/*
 * Serializable parameters for the item selector: Filter is the name substring, IfMult enables
 * multi-select, and PID narrows items to products.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportItemSelector
{
    [Serializable]
    public class ReportItemSelectorPageParams : PageBaseParams
    {
        public string Filter { get; set; }
        public bool IfMult { get; set; }

        public string PID { get; set; }
    }
}
