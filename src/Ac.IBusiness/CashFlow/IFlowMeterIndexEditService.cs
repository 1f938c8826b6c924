/*
 * Contract that saves a list of cash flow distribution index rows in a single call.
 */
using Ac.Model;
using Ac.Model.CashFlow;
using System.Collections.Generic;

namespace Ac.IBusiness.CashFlow
{
    /// <summary>
    /// 现金流量表编辑Service
    /// </summary>
    public interface IFlowMeterIndexEditService
    {
        ObjResult<bool> SaveIndex(List<Ac_Report_Flow_Distribution_Index_Dto> parList);
    }
}
