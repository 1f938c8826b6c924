/*
 * Page class under the sales billing statistics namespace; it adds no behavior of its own, and its
 * Initialize override only calls base.Initialize on Page.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    public class SalesBillingStatistics:Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
