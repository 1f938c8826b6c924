/*
 * Serializable pair of a fiscal year and a period number within that year.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations
{
    /// <summary>
    /// 会计年份与期间
    /// </summary>
    [Serializable]
    public class PeriodInfo
    {
        public int FYear { get; set; }

        public int Period { get; set; }
    }
}
