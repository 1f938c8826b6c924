/*
 * Page parameters for the login-user selector, serialized with the page. Filter and AuditExclude
 * start as empty strings rather than null, and IfAudit starts as true. AuditExclude reaches the
 * database as a comma-separated EID list.
 */
using System;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportLoginUserSelector
{
    [Serializable]
    public class ReportLoginUserSelectorPageParam : Core.Pages.PageBaseParams
    {
        public ReportLoginUserSelectorPageParam()
        {
            Filter = string.Empty;
        }
        public string Filter { get; set; }
        public bool IfMult { get; set; }

        /// <summary>
        /// 当IfAudit为true的时候，是否会授权用户作为授权人
        /// </summary>
        public bool IfAudit { get; set; } = true;

        /// <summary>
        /// 需要过滤掉的EID
        /// </summary>
        public string AuditExclude { get; set; } = string.Empty;
        public string RemenberEid { get; set; } = string.Empty;
    }
}
