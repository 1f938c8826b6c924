/*
 * Serializable page parameters for the line-condition dialog: a select-all flag, plus the caption
 * that ArapShowLineCondition exposes.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount
{

    [Serializable]
    public class ArapShowLineConditionPageParam : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public bool IsSelectAll { get; set; }
        public string SingleBtypeCaption { get; set; }
    }

}
