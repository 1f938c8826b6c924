namespace Galbenia.Web.Script
{
    /// <summary>
    /// Told whether its rows are bound on the server (then returned as rows, not an item list)
    /// and whether all rows are shown at once.
    /// </summary>
    public interface IPagerDataSourceServerBinding
    {
        object GetQueryParams();

        void SetServerBinding(bool value);

        void SetShowAll(bool value);
    }
}
