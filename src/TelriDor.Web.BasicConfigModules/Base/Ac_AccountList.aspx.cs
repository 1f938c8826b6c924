/*
 * Page marked NeedLogin whose Initialize only runs the base setup and adds no context values.
 */
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class Ac_AccountList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
