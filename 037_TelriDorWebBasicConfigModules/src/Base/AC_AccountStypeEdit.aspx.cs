using System.Web;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class AC_AccountStypeEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

    }
}
