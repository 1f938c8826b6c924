/*
 * Declares a cash-flow report service that lists flow data distribution detail rows.
 */
using System.Collections.Generic;

using Ac.Model.CashFlow.Report;

namespace Ac.IBusiness.Report.CashFlow
{
    public interface IFlowDataDistributionDetailService
    {
        /// <summary>
        /// Takes one query's parameters and returns that report's rows as a list.
        /// </summary>
        List<FlowDataDistributionDetailReportDto> GetList(Model.QueryParams.CashFlow.FlowDataDistributionDetailQueryParams par);
    }
}
