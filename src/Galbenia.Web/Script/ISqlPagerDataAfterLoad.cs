using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Called with the loaded table of a page before it is returned.
    /// </summary>
    public interface ISqlPagerDataAfterLoad
    {
        void AfterLoad(DbHelper dbHelper, SqlPagerParams pagerParams, DataTable table);
    }
}
