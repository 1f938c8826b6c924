using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galbenia.Util;
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using Galbenia.Web.Html;
using Galbenia.Web.Config;
using TelriDor.Web.CoreModules.UIModules.Menu;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Session;
using TelriDor.Web.Config.SystemSet;
using JalviTec.ORM;
using TelriDor.Versions.Bll;
using TelriDor.Versions;
using TelriDor.Web.VipModule.UIModules.VipUser;
using TelriDor.Web.CoreModules.UIModules.StockInit;
using TelriDor.Web.VipModule.Bll;
using TelriDor.BaseInfo.Interface;
using TelriDor.Web.Core;

namespace TelriDor.Web
{
    /// <summary>
    /// Landing page reachable without a session; the attribute and the constructor settings below
    /// must agree, or unauthenticated visitors get redirected.
    /// </summary>
    [NoNeedLogin]
    public class Default : PageController
    {
        public Default()
        {
            // Turned off so the page ignores user-supplied parameters, and skips login and limit
            // validation, since no user is known here.
            this.Configuration.PageAllowUserParams = false;
            this.Configuration.IsNeedLogin = false;
            this.Configuration.IsLimitValidator = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        

    }
}
