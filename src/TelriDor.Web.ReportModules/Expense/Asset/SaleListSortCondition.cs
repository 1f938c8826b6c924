/*
 * Page with no behaviour beyond the base page's initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Expense.Asset
{
    public class SaleListSortCondition : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
