using System.Web;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Ajax;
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
