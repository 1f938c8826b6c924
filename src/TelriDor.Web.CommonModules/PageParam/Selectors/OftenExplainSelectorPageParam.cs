/*
 * Holds the filter text for a common-explanation selector.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 常用说明类型
    /// </summary>
    [Serializable]
    public class OftenExplainSelectorPageParam : PageBaseParams
    {
        public OftenExplainSelectorPageParam()
        {
            // Filter starts as an empty string rather than null.
            Filter = string.Empty;
        }

        /// <summary>
        /// 说明 
        /// </summary>
        public string Filter { get; set; }
    }
}
