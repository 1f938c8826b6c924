/*
 * Page marked NeedLogin that, after the base setup, puts an empty fullname and isT9 set to true
 * into the page context.
 */
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class Ac_InventoryTypeDetailsList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            InitializeContext();
        }
        private void InitializeContext()
        {
            this.Context["fullname"] = "";
            this.Context["isT9"] = true;
        }
    }
}
