/*
 * Login-only page class whose Initialize adds nothing beyond the base Page initialization, so all
 * of its setup comes from Page.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// EditAccountAssistItems 的摘要说明
	/// </summary>
    [NeedLogin]
    public class EditAccountAssistItems : Page
    { 
        public override void Initialize()
        {
            base.Initialize();
        }      
    }
}
