/*
 * Lets an implementer compute the values of a collection of summary items.
 */
namespace Galbenia.Web.Script
{
    public interface IPagerSpDataCalcSummary
    {
        void CalcSummaryItems(SummaryItemCollection items);
    }
}
