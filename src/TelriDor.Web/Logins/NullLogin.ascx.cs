/*
 * A script page with no behaviour beyond the base page initialization.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Logins
{
    public class NullLogin : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
