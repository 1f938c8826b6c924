using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像基础数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerVisitData
    {
        /// <summary>
        /// 最近本月外勤优秀月数
        /// </summary>
        public Int32? RecentVisitCount { get; set; }
        /// <summary>
        /// 最近本月外勤优秀月份
        /// </summary>
        public DateTime? RecentVisiDate { get; set; }
        /// <summary>
        /// 最近本月外勤优秀人
        /// </summary>
        public string RecentVisitEfullname { get; set; }
    }
}
