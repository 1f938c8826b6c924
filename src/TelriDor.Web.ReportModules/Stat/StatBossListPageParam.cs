using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stat
{
    /// <summary>
    /// 老板一张表参数
    /// </summary>
    [Serializable]
    public class StatBossListPageParam : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        ///系列 
        /// </summary>
        public string SID { get; set; }
    }
}
