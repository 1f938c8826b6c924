/*
 * Page marked NeedLogin whose Initialize override runs only the base setup and sets no Context
 * entries.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// VoucherManage 的摘要说明
	/// </summary>
	[NeedLogin]
    public class VoucherManage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
