/*
 * A script page whose initialization defers entirely to the base page's Initialize and adds
 * nothing of its own.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    public class AddIpAddr : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
