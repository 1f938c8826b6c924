/*
 * Serializable list page parameters: the Deleted filter and parent ParID that
 * AreaListPagerDataSource sends to its query.
 */
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences
{
    [Serializable]
    public class AreaListPageParams : PageBaseParams
    {
        public int Deleted { get; set; }
        public string ParID { get; set; }
    }
}
