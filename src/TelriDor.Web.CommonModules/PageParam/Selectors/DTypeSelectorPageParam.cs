/*
 * Holds department-selector query settings, with Mode recomputed from Filter on every read.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 部门类型参数
    /// </summary>
    [Serializable]
    public class DTypeSelectorPageParam : PageBaseParams
    {
        public DTypeSelectorPageParam()
        {
            // Filter and ParId start as empty strings rather than null; IsSkipExactQuery is set to
            // false explicitly, matching the bool default.
            Filter = string.Empty;
            ParId = string.Empty;
            IsSkipExactQuery = false;

        }
        /// <summary>
        /// 是否强制跳过精准查询模式
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        /// <summary>
        /// 过滤文本
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 父级Id
        /// </summary>
        public string ParId { get; set; }
        /// <summary>
        /// IsFirst has no initializer, so it is false unless set.
        /// </summary>
        public bool IsFirst { get; set; }
        /// <summary>
        /// 查询方式
        /// </summary>
        public string Mode
        {
            get
            {
                // FullNameOrUserCode when Filter passes IsNotNullOrEmpty, otherwise an empty
                // string.
                return Filter.IsNotNullOrEmpty()
                       ? "FullNameOrUserCode"
                       : string.Empty;
            }
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public int IsStop { get; set; }

    }
}
