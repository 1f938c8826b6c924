namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source that adds one group of columns to its grid at run time.
    /// </summary>
    public interface IPagerDataColumnExpand
    {
        void ExpandColumn(ColumnExpandInfo info);
    }
}
