/*
 * Page marked NeedLogin whose Initialize override only runs the base Page setup and puts no values
 * into Context.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;

namespace TelriDor.Web.BasicConfigModules.Base
{
    /// <summary>
    /// BankAccountSearch 的摘要说明
    /// </summary>
    [NeedLogin]
    public class BankAccountSearch : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
