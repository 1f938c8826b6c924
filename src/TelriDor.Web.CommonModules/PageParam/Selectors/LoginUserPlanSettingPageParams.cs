/*
 * Carries a Type value plus optional filters; the nullable members start null, which keeps an
 * unset value apart from zero.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class LoginUserPlanSettingPageParams : PageBaseParams
    {
        public int Type { get; set; }
        public int? BillPart { get; set; }
        public int? Otype { get; set; }
        public int? BillType { get; set; }
        public int? EID { get; set; }
    }
}
