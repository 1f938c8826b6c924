/*
 * Empty data provider class for the sales billing statistics detail; it has no members.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    public class SalesBillingStatisticsDetailDataProvider
    {
    }
}
