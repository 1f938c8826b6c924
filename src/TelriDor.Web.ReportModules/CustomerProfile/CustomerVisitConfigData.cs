using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    /// <summary>
    /// 客户画像最近拜访配置信息数据交互类
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerVisitConfigData
    {
        /// <summary>
        /// 默认日期
        /// 0 本月
        /// 1 上月
        /// 2 本年
        /// 3 自定义
        /// </summary>
        public Int32 SearchType { get; set; }
        /// <summary>
        /// 自定义开始日期
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 自定义结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 经办人ID
        /// </summary>
        public Int32 EID { get; set; }
    }
}
