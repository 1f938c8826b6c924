/*
 * Bill of materials kinds; None is first, so it is the default value zero.
 */
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// 物料清单类型枚举
    /// </summary>
    [Serializable]
    public enum BOMType
    {
        None,
        StandardBOM,
        OrderBOM
    }
}
