namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source that fills in the columns of its grid's expand column at run time.
    /// </summary>
    public interface IPagerDataColumnExpand
    {
        void ExpandColumn(ColumnExpandInfo info);
    }
}
