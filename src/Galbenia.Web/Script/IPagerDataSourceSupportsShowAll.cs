namespace Galbenia.Web.Script
{
    /// <summary>
    /// Marks a data source that can return all its rows in one page.
    /// </summary>
    public interface IPagerDataSourceSupportsShowAll
    {
    }
}
