/*
 * Page marked NeedLogin whose Initialize override does nothing beyond the base Page setup and
 * fills no Context values.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
	/// <summary>
	/// VoucherManageEdit 的摘要说明
	/// </summary>
	[NeedLogin]
    public class VoucherManageEdit : Page
{
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
