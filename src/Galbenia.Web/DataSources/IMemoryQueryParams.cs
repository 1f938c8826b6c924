namespace Galbenia.Web.DataSources
{
    /// <summary>
    /// Marks the query parameters of a memory pager data source.
    /// </summary>
    public interface IMemoryQueryParams
    {
    }
}
