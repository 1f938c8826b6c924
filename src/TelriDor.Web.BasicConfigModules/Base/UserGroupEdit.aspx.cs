/*
 * Page marked NeedLogin whose Initialize override only calls the base setup and adds no Context
 * values.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// 用户组编辑
	/// </summary>
	[NeedLogin]
    public class UserGroupEdit : Page
	{
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
