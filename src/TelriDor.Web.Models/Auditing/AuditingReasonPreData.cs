using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Models.Auditing
{
    /// <summary>
    /// 审核原因预定义数据
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class AuditingReasonPreData
    {
        /// <summary>
        /// 审核原因ID
        /// </summary>
        public int ReasonID { get; set; }
        /// <summary>
        /// 审核原因Key
        /// </summary>
        public string ReasonKey { get; set; }
        /// <summary>
        /// 审核原因标题
        /// </summary>
        public string ReasonTitle { get; set; }
        /// <summary>
        /// 审核原因类型
        /// </summary>
        public string ReasonType { get; set; }
        /// <summary>
        /// 审核原因值
        /// </summary>
        public string ReasonValue { get; set; }
        /// <summary>
        /// 审核原因值文本
        /// </summary>
        public string ReasonValueText { get; set; }
        /// <summary>
        /// 审核原因最大值
        /// </summary>
        public decimal? MaxValue { get; set; }
        /// <summary>
        /// 审核原因最小值
        /// </summary>
        public decimal? MinValue { get; set; }
        /// <summary>
        /// 审核原因匹配类型
        /// </summary>
        public int MatchingType { get; set; }
        /// <summary>
        /// 审核应用场景
        /// </summary>
        public string AuditContent { get; set; }
        /// <summary>
        /// 审核应用场景
        /// </summary>
        public string AuditContentName { get; set; }
    }
}
