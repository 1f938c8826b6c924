using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences
{
    /// <summary>
    /// 品检项目页面参数
    /// </summary>
    [Serializable]
    public class QcItemListPageParams : PageBaseParams
    {
        /// <summary>
        /// 启用状态
        /// </summary>
        public int Deleted { get; set; }

        /// <summary>
        /// 父级分类
        /// </summary>
        public string ParID { get; set; }
    }
}
