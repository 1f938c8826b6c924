/*
 * Defines a page controller that opens without login, without user parameters and without limit
 * checks, and otherwise keeps the base page behaviour.
 */
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.GalbeniaImplementaction;
using JalviTec.ORM;
using TelriDor.Versions;
using TelriDor.Web.Core;

namespace TelriDor.Web
{
    [NoNeedLogin]
    public class Default : PageController
    {
        public Default()
        {
            // Set in the constructor so these flags are in place before Initialize or any later
            // page step runs.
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
