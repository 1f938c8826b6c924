/*
 * Serializable page parameters for the often-used explain selector. The constructor sets Filter to
 * an empty string, so it starts non-null.
 */
using System;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOftenExplainSelector
{
    [Serializable]
    public class ReportOftenExplainSelectorPageParam : Core.Pages.PageBaseParams
    {
        public ReportOftenExplainSelectorPageParam()
        {
            Filter = string.Empty;
        }
        public string Filter { get; set; }
    }
}
