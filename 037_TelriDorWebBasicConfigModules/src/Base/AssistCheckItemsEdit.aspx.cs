using System.Web;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class AssistCheckItemsEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
