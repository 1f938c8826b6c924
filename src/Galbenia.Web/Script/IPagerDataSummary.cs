namespace Galbenia.Web.Script
{
    /// <summary>
    /// A data source that names the fields whose totals its grid shows.
    /// </summary>
    public interface IPagerDataSummary
    {
        void AddSummaryItems(SummaryItemCollection items);
    }
}
