using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	/// <summary>
	/// Price type selector; the goods, unit, partner and bill context sent here lets the query work
	/// out a price for one bill row.
	/// </summary>
	[Serializable]
	public class PriceTypeSelectorPageParam : PageBaseParams
	{

		/// <summary>
		/// 字段名
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 字段值
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// 多包装
		/// </summary>
		public int MUID { get; set; }

		/// <summary>
		/// 商品
		/// </summary>
		public int PID { get; set; }

		/// <summary>
		/// 合作伙伴
		/// </summary>
		public int CID { get; set; }

		/// <summary>
		/// 机构
		/// </summary>
		public int SID { get; set; }

		/// <summary>
		/// 业务员
		/// </summary>
		public int BID { get; set; }

		/// <summary>
		/// 往来机构
		/// </summary>
		public int DealBID { get; set; }

		/// <summary>
		/// 单据类型
		/// </summary>
		public int BillType { get; set; }

		/// <summary>
		/// KID is the warehouse of the bill row, with 0 when it is unset, because it is a plain
		/// int.
		/// </summary>
		public int KID { get; set; }

		/// <summary>
		/// 操作人
		/// </summary>
		public int EID { get; set; }

		/// <summary>
		/// 单据日期
		/// </summary>
		public string BillDate { get; set; }

		/// <summary>
		/// 会员号
		/// </summary>
		public string VipCardNo { get; set; }

		/// <summary>
		/// 输入价
		/// </summary>
		public decimal? InputPrice { get; set; }

		/// <summary>
		/// 价格比率
		/// </summary>
		public decimal Rate { get; set; }

		/// <summary>
		/// 价格类型编码
		/// </summary>
		public int Type { get; set; }

		/// <summary>
		/// 多包装系数
		/// </summary>
		public decimal? MUnitRate { get; set; }
	}
}
