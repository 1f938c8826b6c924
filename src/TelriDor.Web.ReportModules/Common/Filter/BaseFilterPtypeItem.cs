/*
 * Three types with no behavior of their own: a page that only runs base initialization, and an
 * empty data-provider class and an empty params class.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Common.Filter
{
    public class BaseFilterPtypeItem : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}

namespace TelriDor.Web.ReportModules.Common.Filter
{
    public class BaseFilterPtypeItemDataProvider
    {

    }
}

namespace TelriDor.Web.ReportModules.Common.Filter
{
    public class BaseFilterPtypeItemPagaParams
    {
    }
}
