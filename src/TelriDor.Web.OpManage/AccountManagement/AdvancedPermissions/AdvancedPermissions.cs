/*
 * Page class for advanced permissions that adds nothing to the base Page initialization.
 */
using Galbenia.Web.Script;
using System.Web;

namespace TelriDor.Web.OpManage.AccountManagement.AdvancedPermissions
{
    public class AdvancedPermissions : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
