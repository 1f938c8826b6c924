/*
 * Page class for the report module's default page; its Initialize only runs the base page setup
 * and adds no context values or state of its own.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;

using System.Data.SqlClient;

using System.Data.SqlTypes;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
namespace TelriDor.Web.ReportModules
{
    public class Default : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }


}
