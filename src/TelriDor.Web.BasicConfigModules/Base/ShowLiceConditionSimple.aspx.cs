/*
 * Page marked NeedLogin that, after the base setup, copies the title, allName and selectName page
 * parameters into the context under the same keys.
 */
using System.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base
{
    [NeedLogin]
    public class ShowLiceConditionSimple : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["title"] = pageParams["title"].ToString();
            this.Context["allName"] = pageParams["allName"].ToString();
            this.Context["selectName"] = pageParams["selectName"].ToString();          
        }
    }
}
