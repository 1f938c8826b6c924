/*
 * Login-only page class whose Initialize runs just the base Page setup, with no Context values of
 * its own.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// SearchMoreOperator 的摘要说明
	/// </summary>
	[NeedLogin]
    public class SearchMoreOperator : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
