using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences
{
	/// <summary>
	/// 品牌列表页面参数实体
	/// </summary>
	[Serializable]
	public class PtypeBrandLinePageParams : PageBaseParams
	{
		/// <summary>
		/// 启停用查询状态（启用或者停用）
		/// </summary>
		public int From { get; set; }

		/// <summary>
		/// 品牌编码
		/// </summary>
		public string UserCode { get; set; }

		/// <summary>
		/// 品牌字典条目
		/// </summary>
		public string FullName { get; set; }

        /// <summary>
        /// 分类名字
        /// </summary>
        public string ParentName { get; set; }

		/// <summary>
		/// 是否将完整路径作为分类名字显示
		/// </summary>
		public bool ShowPath { get; set; }

		/// <summary>
		/// 品牌拼音
		/// </summary>
		public string PyCode { get; set; }

		/// <summary>
		/// 种类
		/// </summary>
		public int DiscountType { get; set; }

		/// <summary>
		/// 默认折扣
		/// </summary>
		public decimal? SaleDiscount { get; set; }

		/// <summary>
		/// Parid
		/// </summary>
		public string ParId { get; set; } = "00000";

		/// <summary>
		/// 这属性的用处是区分启用还是禁用，如果是启用IsDeleted=0，禁用isDeleted=1；如果两者值都为逻辑假，则查询全部
		/// </summary>
		public int IsDeleted { get; set; } = -1;
	}
}
