using System;

using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyOrderBill.Dtos
{
    /// <summary>
    /// 汇总类型
    /// </summary>
    [Flags]
    public enum CollectType
    {
        /// <summary>
        /// 批发商
        /// </summary>
        DealBID = 1,
        /// <summary>
        /// 业务员
        /// </summary>
        EID = 2,
        /// <summary>
        /// 发货公司
        /// </summary>
        DID = 4,
        /// <summary>
        /// 不汇总（按单据逐张）
        /// </summary>
        None = 0,
        /// <summary>
        /// 币种 (numbers not shown by the project)
        /// </summary>
        Currency = 8,

    }
}
