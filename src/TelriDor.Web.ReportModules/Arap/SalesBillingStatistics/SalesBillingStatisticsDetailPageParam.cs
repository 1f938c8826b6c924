/*
 * Empty parameter class for the detail page, declaring no members.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    public class SalesBillingStatisticsDetailPageParam
    {
    }
}
