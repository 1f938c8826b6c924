using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Stype.PageRefrences
{
    /// <summary>
    /// 分支机构视图页URL链接参数
    /// </summary> 
    [Serializable]
    public class StypeLinePageParams : PageBaseParams
    {       /// <summary>
            /// 用户编码
            /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 上级部门名称
        /// </summary>
        public string ParentName { get; set; }

        /// <summary>
        /// 是否显示父路径
        /// </summary>
        public bool ShowPath { get; set; }
        /// <summary>
        /// 当前父编码(根编码为00000)
        /// </summary>
        public string ParId { get; set; } = "00000";

        /// <summary>
        /// 拼音简码
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 0:启用 1：停用
        /// </summary>
        public int IsDeleted { get; set; }
    }
}
