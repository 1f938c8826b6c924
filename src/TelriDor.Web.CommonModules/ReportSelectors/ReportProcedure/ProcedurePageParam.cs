/*
 * Serializable parameters for the procedure selector. IsShowAll and IsShowAdd default to true, and
 * setting IsShowAll to false makes the exact-match lookup send IniIds.
 */
using System;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportProcedure
{
    [Serializable]
    public class ProcedurePageParam : Core.Pages.PageBaseParams
    {
        public string ParId { get; set; }
        public bool IfMult { get; set; }
        public string IniIds { get; set; }
        public string Filter { get; set; }
        public bool IfStop { get; set; }

        public bool IsShowAll { get; set; } = true;
        //是否单独设置一个 新建按钮
        public bool IsShowAdd { get; set; } = true;
        public bool IfSelParid { get; set; }
    }
}
