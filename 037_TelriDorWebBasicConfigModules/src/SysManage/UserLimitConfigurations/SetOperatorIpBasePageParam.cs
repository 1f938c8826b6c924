using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.ClassFactory;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.OpManage.Core;
using JalviTec.Standard.DataProvider;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// Page parameters holding the employee ids the settings apply to.
    /// </summary>
    [Serializable]
    public class SetOperatorIpBasePageParam : PageBaseParams
    {
        public List<int> EIDs { get; set; }
    }
}
