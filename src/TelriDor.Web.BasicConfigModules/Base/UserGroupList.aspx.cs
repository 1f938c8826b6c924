/*
 * Page marked NeedLogin whose Initialize only defers to the base Page setup, so this class hands
 * the markup no Context values of its own.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// UserGroupList 的摘要说明
	/// </summary>
	[NeedLogin]
    public class UserGroupList : Page
	{
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
