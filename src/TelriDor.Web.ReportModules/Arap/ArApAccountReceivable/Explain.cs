/*
 * A page with no setup of its own: Initialize does nothing beyond the base page initialization.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;


namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable
{
    public class Explain : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
