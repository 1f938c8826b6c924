using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Costing
{
    using System.Collections.Generic;

    /// <summary>
    /// 计算策略
    /// </summary>
    internal interface ICostingMethod
    {
        /// <summary>
        /// 计算策略
        /// </summary>
        /// <param name="costingInput">计算条件</param>
        /// <returns></returns>
        List<BillDetailEntity> Compute(CostingInput costingInput);
    }
}
