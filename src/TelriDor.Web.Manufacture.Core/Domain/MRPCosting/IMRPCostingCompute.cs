/*
 * Contract for a requirement computation that takes one MRPCostingConfig plus a list of entries
 * and reports its outcome through ResultOutput.
 */
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting
{
    /// <summary>
    /// 需求计算
    /// </summary>
    public interface IMRPCostingCompute
    {
        /// <summary>
        /// 计算
        /// </summary>
        /// <param name="configInput"></param>
        /// <param name="bills"></param>
        /// <returns></returns>
        ResultOutput Compute(MRPCostingConfig configInput, List<MRPComputeBillEntity> bills);

        /// <summary>
        /// Uses the same config type as Compute, but its list holds AdjustBOMEntity items instead
        /// of bill entities.
        /// </summary>
        ResultOutput ReCompute(MRPCostingConfig configInput, List<AdjustBOMEntity> bills);
    }
}
