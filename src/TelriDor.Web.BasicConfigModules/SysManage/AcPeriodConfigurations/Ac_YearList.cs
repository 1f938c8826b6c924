/*
 * Serializable text-and-id pair for one entry in a list of accounting-set years.
 */
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations
{
    /// <summary>
    /// 账套年份列表
    /// </summary>
    [Serializable]
    public class Ac_YearList
    {
        public string text { get; set; }
        public int id { get; set; }
    }
}
