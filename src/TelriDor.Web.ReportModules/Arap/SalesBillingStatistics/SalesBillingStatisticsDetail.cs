/*
 * Page class for the sales billing statistics detail view; its Initialize override only calls
 * base.Initialize and adds nothing else.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Config;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    public class SalesBillingStatisticsDetail:Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
