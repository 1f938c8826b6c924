using System;

namespace Ac.Model.Enum
{
    /// <summary>
    /// 会计期间所属模块，即期间表 Ac_Bas_Period 的 Sid（总账为 2）
    /// </summary>
    public static class PeriodType
    {
        /// <summary>
        /// 固定资产
        /// </summary>
        public const int Asset = 3;
    }
}
