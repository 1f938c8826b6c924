using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	/// <summary>
	/// POS column selector parameters; Id and PayType are nullable, so null means not given.
	/// </summary>
	[Serializable]
	public class PosColumnSelectorPageParam : PageBaseParams
	{
		public PosColumnSelectorPageParam()
		{
		}

		/// <summary>
		/// 会员机构ID
		/// </summary>
		public string StypeId { get; set; }

	    /// <summary>
	    /// 操作类型（对应会员操作 Id 列表，比如查询限量、查询次数固定等等。）
	    /// </summary>
	    public string OperateType { get; set; }

	    /// <summary>
	    /// Id is nullable; null means no single record was given.
	    /// </summary>
	    public int? Id { get; set; }

	    /// <summary>
	    /// 付款方式ID
	    /// </summary>
	    public int? PayType { get; set; }

		/// <summary>
		/// ID列表
		/// </summary>
		public string Filter { get; set; }
    }
}
