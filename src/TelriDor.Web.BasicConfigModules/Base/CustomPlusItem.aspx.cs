/*
 * Login-only page class whose Initialize only runs the base Page setup and adds no Context values
 * of its own.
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
    public class CustomPlusItem : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
      }
}
