using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	/// <summary>
	/// Goods column selector parameters, which carry the keyword, field filters and flags for stock
	/// and zero quantities.
	/// </summary>
	[Serializable]
	public class PTypeColumnSelectorPageParam : PageBaseParams
	{
		public PTypeColumnSelectorPageParam()
		{
			// IsFirst starts true, so the first request can be told apart from the ones that
			// follow.
			this.IsFirst = true;
			this.IsSkipExactQuery = false;
        }

		/// <summary>
		/// 是否跳过精确查询,1:精确查询,0:跳过精确查询
		/// 例：出入库机构仓库，如果精确查询个出一条，而且后台查询条件是 (c.fuserCode like @key or c.fFullName like @key or c.fEntryCode like @key or c.fArea like @key)
		/// 这样的话需要再次匹配，因为车，Area这些都没有精确查询
		/// </summary>
		public bool IsSkipExactQuery { get; set; }
		/// <summary>
		/// IsFirst is set to true in the constructor, and changing it back is left to the page.
		/// </summary>
		public bool IsFirst { get; set; }

		/// <summary>
		///己经选择的商品ID列表
		/// </summary>
		public string ParId { get; set; }

		/// <summary>
		/// 单据类型,GBL_BillType
		/// </summary>
		public BillType BillType { get; set; }

		/// <summary>
		/// 过滤关键字 
		/// </summary>
		public string Filter { get; set; }

		/// <summary>
		/// 库房id
		/// </summary>
		public int KID { get; set; }

		/// <summary>
		/// 是否是初始化，查询初始化时的商品
		/// </summary>
		public int isIni { get; set; }

		/// <summary>
		/// 单据类型编码默认1-出库，2是入库，0是查询全部
		/// </summary>
		public int InOrOut { get; set; }

        /// <summary>
        /// 编码查询 精确匹配
        /// </summary>
        public string IsService { get; set; } = "";

        /// <summary>
        /// IsCombination is the string "0" by default, not a bool; the query compares text.
        /// </summary>
        public string IsCombination { get; set; } = "0";

        /// <summary>
        /// ShowZero defaults to true, so zero-stock goods are shown unless the page turns this off;
        /// IsShowZero below is a separate int flag.
        /// </summary>
        public bool ShowZero { get; set; } = true;

		public string UserCode { get; set; }

		public string FullName { get; set; }

		/// <summary>
		/// 助记码
		/// </summary>
		public string EntryCode { get; set; }
		/// <summary>
		/// 产地
		/// </summary>
		public string Area { get; set; }
		/// <summary>
		/// 类型
		/// </summary>
		public string Type { get; set; }
		/// <summary>
		/// 规格
		/// </summary>
		public string Standard { get; set; }
		/// <summary>
		/// 自定义1
		/// </summary>
		public string ptypeUd1 { get; set; }
		/// <summary>
		/// 自定义2
		/// </summary>
		public string ptypeUd2 { get; set; }
		/// <summary>
		/// 自定义3
		/// </summary>
		public string ptypeUd3 { get; set; }

		/// <summary>
		/// 自定义4
		/// </summary>
		public string ptypeUd4 { get; set; }

		/// <summary>
		/// 自定义5
		/// </summary>
		public string ptypeUd5 { get; set; }
		/// <summary>
		/// 自定义6
		/// </summary>
		public string ptypeUd6 { get; set; }
        /// <summary>
        /// 自定义7
        /// </summary>
        public string ptypeUd7 { get; set; }
		/// <summary>
		/// 自定义8
		/// </summary>
		public string ptypeUd8 { get; set; }
		/// <summary>
		/// 自定义9
		/// </summary>
		public string ptypeUd9 { get; set; }
		/// <summary>
		/// 自定义10
		/// </summary>
		public string ptypeUd10 { get; set; }

		/// <summary>
		/// PCTypeid is the goods category id filter, passed as a string.
		/// </summary>
		public string PCTypeid { get; set; }


		/// <summary>
		/// 机构Id
		/// </summary>
		public int Sid { get; set; }

		/// <summary>
		/// 排序
		/// </summary>
		public string OrderBy { get; set; }

		/// <summary>
		/// DealBId is the partner id; 0 when it is unset.
		/// </summary>
		public int DealBId { get; set; }

		/// <summary>
		/// 往来机构，不知弃用
		/// </summary>
		public int Cid { get; set; }

		/// <summary>
		/// 在相应的机构仓库弹出的商品
		/// </summary>
		public int IsShowZero { get; set; }

        /// <summary>
        /// 是否查最近一次开外的商品
        /// </summary>
        public int IsShowRecentPtype { get; set; }

        /// <summary>
        /// IsShowSuppilerPtype is an int flag that sits beside IsShowRecentPtype.
        /// </summary>
        public int IsShowSuppilerPtype { get; set; }

        /// <summary>
        /// 请求的查询条件取值方式
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IfMult { get; set; }

		/// <summary>
		/// 是否查询工序单下期初数量为0的场合？
		/// </summary>
		public bool ShowWorkshopZero { get; set; }

		/// <summary>
		/// 是否查询委外单下期初数量为0的场合？
		/// </summary>
		public bool ShowSubcontractZero { get; set; }

		/// <summary>
		/// 工序ID
		/// </summary>
		public int Wid { get; set; }

		/// <summary>
		/// 是否查询工序单下期初数量为0的场合？
		/// </summary>
		public int IsShowWorkshopZero { get; set; }

		/// <summary>
		/// 是否查询委外单下期初数量为0的场合？
		/// </summary>
		public int IsShowSubcontractZero { get; set; }

        /// <summary>
        /// 0、模糊匹配修改为全匹配方式，主要是解决两个或多个商品编码，一个名称互相包含的情况 2025-09-01
        /// </summary>
        public int billquerytype { get; set; }

        /// <summary>
        /// 2①查询所有②,如果单据类型是随单结算单用①，其他不变
        /// </summary>
        public int QueryType { get; set; } = 2;
    }
}
