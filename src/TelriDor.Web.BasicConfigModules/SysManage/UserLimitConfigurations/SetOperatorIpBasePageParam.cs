/*
 * Serializable page parameters that carry the list of employee ids selected for the operator IP
 * page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.OpManage.Core;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    [Serializable]
    public class SetOperatorIpBasePageParam : PageBaseParams
    {
        public List<int> EIDs { get; set; }
    }
}
