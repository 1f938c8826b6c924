using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 人员类型参数
    /// </summary>
    [Serializable]
    public class ETypeSelectorPageParam : PageBaseParams
    {
        public ETypeSelectorPageParam()
        {
            // Filter and ParId start empty and exact-query skipping is off.
            Filter = string.Empty;
            ParId = string.Empty;
            IsSkipExactQuery = false;
        }
        /// <summary>
        /// 是否强制跳过精准查询模式
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        /// <summary>
        /// 是否是多选择器
        /// </summary>
        public bool IfMult { get; set; }
        /// <summary>
        ///过滤文本 
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 父级Id
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public int ifStop { get; set; } = 1;

        /// <summary>
        /// 是否是单元表格里 按回车键
        /// </summary>
        public bool IsEnterPress { get; set; }

        /// <summary>
        /// 查询方式
        /// </summary>
        public string Mode
        {
            get
            {
                // Non-empty Filter selects full-name-or-user-code search.
                return Filter.IsNotNullOrEmpty()
                    ? "FullNameOrUserCode"
                    : string.Empty;
            }
        }
    }
}
