/*
 * Login-only page class whose Initialize only calls the base Page initialization and sets no
 * Context values.
 */
using Newtonsoft.Json;

using Galbenia.Web.Script;

using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// SelfData 的摘要说明
	/// </summary>
	[NeedLogin]
    public class SelfData : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
	}
}
