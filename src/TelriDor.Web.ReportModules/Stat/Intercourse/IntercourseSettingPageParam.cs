/*
 * Page parameters for the limit-day and warning pages. OperatorId is filled from
 * SessionManager.EID at construction and sent on to the stored procedures.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat.Intercourse
{
    [Serializable]
    public class IntercourseSettingPageParam : PageBaseParams
    {
        public IntercourseSettingPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
    }
}
