using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Common.ShowSortCondition
{
    /// <summary>
    /// Every value arrives as a string. ShowSortCondition turns SortValue and ShowRedWordValue into
    /// flags. It needs Values and Texts to be non-null and to have the same number of
    /// comma-separated items.
    /// </summary>
    [Serializable]
    public class ShowSortConditionPageParams: PageBaseParams
    {        
        /// <summary>
        /// 单选框值
        /// </summary>
        public string Values { get; set; }

        /// <summary>
        /// 单选框名称
        /// </summary>
        public string Texts { get; set; }

        /// <summary>
        /// 上级调用查询排序选项的类型
        /// </summary>
        public string SortType { get; set; }
        /// <summary>
        /// 取值为0，则不显示零值项，不为0，则显示零值项
        /// </summary>
        public string SortValue { get; set; }
        /// <summary>
        /// 红字选项的显示文字，为空或"null"时不显示该选项
        /// </summary>
        public string ShowRedWord { get; set; }
        /// <summary>
        /// 取值为0，则不勾选红字选项，不为0，则勾选红字选项
        /// </summary>
        public string ShowRedWordValue { get; set; }
    }
}
