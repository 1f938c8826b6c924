/*
 * Serializable page parameters for the often-used comment selector. The constructor sets Filter to
 * an empty string, so it starts non-null.
 */
using System;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOftenCommentSelector
{
    [Serializable]
    public class ReportOftenCommentSelectorPageParam : Core.Pages.PageBaseParams
    {
        public ReportOftenCommentSelectorPageParam()
        {
            Filter = string.Empty;
        }
        public string Filter { get; set; }
    }
}
