using System.Data.SqlClient;
using System.Web;
using System.Web.UI.HtmlControls;
using TelriDor.Web;
using Galbenia.Web.Common;
using Galbenia.Web.Common.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Entity;
using TelriDor.Web.CommonModules.Service;
using TelriDor.Web.CoreModules.Service;
using TelriDor.Web.CoreModules.Services;
using JalviTec.ORM;
using Button = System.Web.UI.WebControls.Button;

namespace TelriDor.Web.Manufacture
{
    /// <summary>
    /// Entry page with no behaviour of its own; Initialize only defers to the base Page.
    /// </summary>
    public class Default : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
