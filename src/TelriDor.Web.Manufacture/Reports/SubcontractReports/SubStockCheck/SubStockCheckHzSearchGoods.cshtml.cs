/*
 * Goods search page whose initialization only runs the base Page setup.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    public class SubStockCheckHzSearchGoods : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
