/*
 * A page whose initialization only runs the base page setup.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.Expense.CostingCompute
{
    public class UpdateProgress : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
