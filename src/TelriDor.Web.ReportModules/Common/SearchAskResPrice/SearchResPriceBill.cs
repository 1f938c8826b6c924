/*
 * A page whose Initialize runs only the base Page initialization and adds nothing of its own.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Common.SearchAskResPrice
{
    public class SearchResPriceBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
