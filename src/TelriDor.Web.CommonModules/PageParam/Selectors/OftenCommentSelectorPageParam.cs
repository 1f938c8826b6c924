/*
 * Holds the filter text for a common-remark selector.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 常用备注类型
    /// </summary>
    [Serializable]
    public class OftenCommentSelectorPageParam : PageBaseParams
    {
        public OftenCommentSelectorPageParam()
        {
            // Filter starts as an empty string rather than null.
            Filter = string.Empty;
        }

        /// <summary>
        /// 备注 
        /// </summary>
        public string Filter { get; set; }
    }
}
