/*
 * Contract that saves a cash flow distribution header together with its formula rows in one call,
 * returning a long.
 */
using Ac.Model;
using Ac.Model.CashFlow;
using Ac.Model.CashFlow.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.CashFlow
{
    /// <summary>
    /// 现金流量分摊公式设置
    /// </summary>
    public interface IFlowMeterDetailEditService
    {
        ObjResult<long> SaveIndexAndItem(FlowDataDistributionEditDto index, List<Ac_Report_Flow_Distribution_Formula_Dto> details);
    }
}
