/*
 * Carries the filter values for a paged list query of app users, on top of the paging fields
 * inherited from PageBaseParams.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.MiniProgram.MiniProgramUser
{
    [Serializable]
    public class MiniProgramUserListPageParams : PageBaseParams
    {
        public int AppUserID { get; set; }
        public string Phone { get; set; }
        public string remarks { get; set; }
        public string eid { get; set; }
    }
}
