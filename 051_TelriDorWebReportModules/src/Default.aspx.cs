using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.Controls;
using System.Web.Routing;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Repository;
using Galbenia.Dependency;
using Galbenia.Utility;

using Galbenia.Web.Script.Templating;
using System.Data.SqlClient;

using System.Data.SqlTypes;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Core;
using TelriDor.Web.Config;
namespace TelriDor.Web.ReportModules
{
    /// <summary>
    /// Host page for the module; it adds nothing beyond the base initialisation.
    /// </summary>
    public class Default : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }


}
