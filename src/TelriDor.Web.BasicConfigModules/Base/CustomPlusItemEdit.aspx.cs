/*
 * Login-only edit page class whose Initialize leaves all setup to the base Page and sets no
 * Context values itself.
 */
using Galbenia.Web.Script;
using TelriDor.Web.OpManage;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// CustomPlusItemEdit 的摘要说明
	/// </summary>
	[NeedLogin]
    public class CustomPlusItemEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
