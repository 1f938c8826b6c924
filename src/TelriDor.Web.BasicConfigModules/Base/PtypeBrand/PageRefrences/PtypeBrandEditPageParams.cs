using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences
{
	/// <summary>
	/// 品牌编辑页面参数实体
	/// </summary>
	[Serializable]
	public class PtypeBrandEditPageParams : PageBaseParams
	{
		/// <summary>
		/// 种类（厂家、商品系列）
		/// </summary>
		public int Type { get; set; }

		/// <summary>
		/// 商品系列ID
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// 商品品牌ID
		/// </summary>
		public int BrandID { get; set; }

		/// <summary>
		/// 父节点ID
		/// </summary>
		public string Parid { get; set; }

		/// <summary>
		/// 商品系列代码
		/// </summary>
		public string UserCode { get; set; }

		/// <summary>
		/// 商品系列字典值
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// 商品系列名称
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 默认折扣
		/// </summary>
		public decimal? SaleDiscount { get; set; }

		/// <summary>
		/// 复制的商品品牌ID
		/// </summary>
		public int CopyBrandID { get; set; }

		/// <summary>
		/// typeid
		/// </summary>
		public string Typeid { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// 是否删除
		/// </summary>
		public int IfDelete { get; set; }

		/// <summary>
		/// 页码
		/// </summary>
		public string PageId { get; set; }

		/// <summary>
		/// 排序字段
		/// </summary>
		public string Sort { get; set; }

		/// <summary>
		/// 排序方式
		/// </summary>
		public string Order { get; set; }

		/// <summary>
		/// 上一个元素键值
		/// </summary>
		public int PrePid { get; set; } = -1;

		/// <summary>
		/// 下一个元素键值
		/// </summary>
		public int NextPid { get; set; } = -1;

		/// <summary>
		/// 第一个元素键值
		/// </summary>
		public int FirstPid { get; set; } = -1;

		/// <summary>
		/// 最后一个元素键值
		/// </summary>
		public int LastPid { get; set; } = -1;

		/// <summary>
		/// 跳转来源页面
		/// </summary>
		public string FromPage { get; set; } = "";
	}
}
