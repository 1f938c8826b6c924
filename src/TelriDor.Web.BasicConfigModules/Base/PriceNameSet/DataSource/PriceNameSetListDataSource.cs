/*
 * Pager data source that returns Id, FiledName, DefaultName, SetName and LimitValue for every
 * Bas_PriceNameSet row, with no filter or paging in the SQL itself.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.PriceNameSet.DataSource
{
    public class PriceNameSetListDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            // InvalidateCache is called before every query run.
            InvalidateCache();
            using (DbHelper db = CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                var sql = @" SELECT Id ,FiledName, DefaultName,SetName,LimitValue FROM dbo.Bas_PriceNameSet";
                return db.ExecuteSQL(sql);
            }
        }

     
    }
}
