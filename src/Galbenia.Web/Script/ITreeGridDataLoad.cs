/*
 * Declares one method taking a DbHelper, pager parameters and SQL, returning object.
 */
namespace Galbenia.Web.Script
{
    public interface ITreeGridDataLoad
    {
        object DoPrepareData(DbHelper dbHelper, SqlPagerParams pagerParams, string sql);
    }
}
