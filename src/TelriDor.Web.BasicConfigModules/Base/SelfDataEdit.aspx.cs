/*
 * Login-only edit page class whose Initialize does nothing beyond the base Page initialization, so
 * it places nothing extra in Context.
 */
using Newtonsoft.Json;
using System.Web;

using Galbenia.Web.Script;
using TelriDor.DbConnection;

using TelriDor.Web.OpManage.Core;
using JalviTec.ORM;
namespace TelriDor.Web.BasicConfigModules.Base
{/// <summary>
	/// SelfDataEdit 的摘要说明
	/// </summary>
	[NeedLogin]
    public class SelfDataEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
	}
}
