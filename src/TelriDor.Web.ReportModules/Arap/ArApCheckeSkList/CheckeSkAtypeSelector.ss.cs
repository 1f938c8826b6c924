/*
 * Defines a page that adds nothing of its own: its Initialize only runs the base Page
 * initialization.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using JalviTec.ORM;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApCheckeSkList
{
    public class CheckeSkAtypeSelector : Page
    {

        public override void Initialize()
        {
            base.Initialize();
        }
    }

}
