/*
 * Copies the employee name from the page parameters into the page context under the key "name".
 */
using System;
using System.Web;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// Passes the employee name from the page parameters to the option page.
    /// </summary>
    public class SelectOption : ParamsPagerController<SelectOptionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["name"] = pageParams.Efullname;
        }

    }
    [Serializable]
    public class SelectOptionPageParam : PageBaseParams
    {
        /// <summary>
        /// Adds only this field to PageBaseParams; Initialize passes it through unchanged, so a
        /// null name stays null.
        /// </summary>
        public string Efullname { get; set; }
    }
}
