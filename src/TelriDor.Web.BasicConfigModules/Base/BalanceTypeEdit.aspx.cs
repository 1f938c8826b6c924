/*
 * Page marked NeedLogin whose Initialize runs only the base page setup, with no context values.
 */
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class BalanceTypeEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
