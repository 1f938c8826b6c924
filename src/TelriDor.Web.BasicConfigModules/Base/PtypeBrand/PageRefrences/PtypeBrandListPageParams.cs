using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences
{
	/// <summary>
	/// 品牌列表页面参数实体
	/// </summary>
	[Serializable]
	public class PtypeBrandListPageParams : PageBaseParams
	{
        /// <summary>
        /// 删除类型（是否被删除）
        /// </summary>
        public int Deleted { get; set; }

        /// <summary>
        /// 父分类编码
        /// </summary>
        public string ParID { get; set; }
	}
}
