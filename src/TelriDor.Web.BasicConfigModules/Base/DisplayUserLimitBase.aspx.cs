/*
 * Page class marked as requiring login, whose Initialize only calls the base Page initialization
 * and adds nothing else.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// DisplayUserLimitBase 的摘要说明
	/// </summary>
	[NeedLogin]
	public class DisplayUserLimitBase : Page
	{ 
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
