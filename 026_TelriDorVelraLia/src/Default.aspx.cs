using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TelriDor.VelraLia
{
    public class Default : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
