/*
 * Empty parameter class for the bill detail page; it declares no members.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.SalesBillingStatistics
{
    public class SalesBillingStatisticsBillDetailPageParam
    {
    }
}
