/*
 * Reads the column configuration rows for a single KeyID from Sys_BigScreenConfig into a
 * DataTable. It opens a database context for each call and disposes it once the query returns.
 */
using System.Data;
using Galbenia.Web.Ajax;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.DbConnection;
using Galbenia.Web.Script;

namespace TelriDor.Web.BigScreen
{
    public class BigScreenConfigDataService : WebService
    {
        [WebMethod]
        public DataTable QueryConfig(string KeyID)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sqlParameters = new SqlDbParameters();

                string sql = "SELECT [KeyID],[DataField],[DisplayName],[IsVisible] FROM Sys_BigScreenConfig WHERE KeyID = @KeyID";


                // The anonymous object's property name KeyID binds to the @KeyID parameter in the
                // SQL.
                return context.QueryDataTable(sql, new { KeyID });
            }
        }
       
    }

}
