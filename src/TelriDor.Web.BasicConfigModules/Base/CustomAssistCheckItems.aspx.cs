/*
 * Login-only page for custom account assist items, whose Initialize runs the base Page setup and
 * then InitializeContext, which adds nothing to the page Context.
 */
using System.Web;
using Newtonsoft.Json;

using Galbenia.Web.Script;

using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	///账户辅助项自定义
	/// </summary>
	[NeedLogin]
	public class CustomAssistCheckItems : Page
	{
        public override void Initialize()
        {
            base.Initialize();

            InitializeContext();
        }

        private void InitializeContext()
        {
        }    
    }
}
