/*
 * Serializable page parameters for the detail-condition dialog: two flags, plus the caption that
 * ArapShowDetailCondition puts into its context.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount
{

    [Serializable]
    public class ArapShowDetailConditionPageParam : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public bool IsDetail { get; set; }
        public bool IsSelectAll { get; set; }
        public string SingleBtypeCaption { get; set; }
    }

}
