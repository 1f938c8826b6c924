namespace Galbenia.Web.Script
{
    /// <summary>
    /// Marks a data source whose summary items are summed over its loaded rows.
    /// </summary>
    public interface IPagerDataCalcSummary
    {
    }
}
