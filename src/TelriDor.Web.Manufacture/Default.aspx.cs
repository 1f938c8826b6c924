/*
 * Default page that only runs the base page's initialization and adds no behavior of its own.
 */
using System.Data.SqlClient;
using System.Web;
using TelriDor.Web;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture
{
    public class Default : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
