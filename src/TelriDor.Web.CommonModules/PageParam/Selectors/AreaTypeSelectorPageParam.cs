/*
 * Holds area-selector query settings and derives the query mode from the filter text.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 地区参数
    /// </summary>
    [Serializable]
    public class AreaTypeSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// 初始化窗体查询参数
        /// </summary>
        public AreaTypeSelectorPageParam()
        {
            // Filter starts as an empty string instead of null, so Mode reads a string from the
            // outset.
            Filter = string.Empty;
        }

        /// <summary>
        /// 地点主键
        /// </summary>
        public string parid { get; set; } = "00000";

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }

        public string Filter { get; set; }

        /// <summary>
        /// 查询方式
        /// </summary>
        public string Mode
        {
            get
            {
                // Returns FullNameOrUserCode when Filter passes IsNotNullOrEmpty, otherwise an
                // empty string; it is recomputed on every read.
                return Filter.IsNotNullOrEmpty()
                    ? "FullNameOrUserCode"
                    : string.Empty;
            }
        }

    }

}
