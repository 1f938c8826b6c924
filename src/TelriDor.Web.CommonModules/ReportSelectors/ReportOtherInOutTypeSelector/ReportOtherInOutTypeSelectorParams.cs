/*
 * Serializable parameters for the other in/out type selector: the bill type that picks the
 * procedure flag, and a text filter.
 */
using System;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOtherInOutTypeSelector
{
    [Serializable]
    public class ReportOtherInOutTypeSelectorParams : Core.Pages.PageBaseParams
    {
        public BillType BillType { get; set; }
        public string Filter { get; set; }
    }
}
