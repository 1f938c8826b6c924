namespace Galbenia.Web.Script
{
    /// <summary>
    /// Called with the selected rows of a page before they are returned.
    /// </summary>
    public interface ISqlPagerDataAfterSelect
    {
        void AfterSelect(DbHelper dbHelper, SqlPagerParams pagerParams, IHashObjectList list);
    }
}
