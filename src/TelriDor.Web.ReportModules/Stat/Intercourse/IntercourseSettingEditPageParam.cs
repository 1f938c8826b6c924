/*
 * Adds nothing to the base page parameters, because the edit page needs no filters of its own.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat.Intercourse
{
    [Serializable]
    public class IntercourseSettingEditPageParam : PageBaseParams
    {
    }
}
