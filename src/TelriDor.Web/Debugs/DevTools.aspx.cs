/*
 * A page controller for a developer tools page that anyone can open without logging in; it only
 * runs the base initialization.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Debugs
{
    [NoNeedLogin]
    public class DevTools : PageController
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
