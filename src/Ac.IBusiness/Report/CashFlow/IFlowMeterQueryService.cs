/*
 * Contract for the cash flow statement: compute report rows from formula report parameters and
 * load detail rows for editing, each result wrapped in ObjResult.
 */
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.CashFlow.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.QueryParams.CashFlow;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.CashFlow
{
    /// <summary>
    /// 现金流量表查询Service
    /// </summary>
    public interface IFlowMeterQueryService
    {
        /// <summary>
        /// Takes the same formula report parameter type as the balance sheet and profit statement
        /// queries.
        /// </summary>
        ObjResult<List<FlowMeterListDto>> GetList(FormulaReportQueryParams par);

        /// <summary>
        /// 编辑页面数据获取
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        ObjResult<List<FlowMeterDetailsListDto>> GetDetails(FlowMeterDetailsQueryParams par);
    }
}
