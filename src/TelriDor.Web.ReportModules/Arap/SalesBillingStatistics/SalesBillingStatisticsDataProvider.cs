/*
 * Declares an empty data provider class for sales billing statistics, with no fields or methods.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.FrameWorks;
using Dapper;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    public class SalesBillingStatisticsDataProvider
    {
    }
}
