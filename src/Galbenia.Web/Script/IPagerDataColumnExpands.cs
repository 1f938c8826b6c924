namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source that adds columns to its grid at run time.
    /// </summary>
    public interface IPagerDataColumnExpands
    {
        void ExpandColumns(ColumnExpandInfoList info);
    }
}
