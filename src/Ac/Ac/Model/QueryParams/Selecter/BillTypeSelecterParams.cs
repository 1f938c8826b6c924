using System;

namespace Ac.Model.QueryParams.Selecter
{
	/// <summary>
	/// 单据选择器的参数
	/// </summary>
	[Serializable]
	public class BillTypeSelecterParams
	{
		/// <summary>
		/// 根据类型检索：1采购，2销售，3采购退货，4销售退货，其他销售，其他采购，采购订单，销售订单，商品盘点，入库单，出库单，项目收款单，项目付款单，期初库存账，标准期初采购订单，标准期初采购单，标准期初退货单，销售期初发货单，销售期初出库单
		/// 7，具有汇率的单据：采购，销售，采购退货，销售退货，其他销售，其他采购，采购订单，销售订单，期初库存账，标准期初采购订单，标准期初采购单，标准期初退货单，销售期初发货单，销售期初出库单
		/// 8，包含预付款的单据：采购，销售，采购退货，销售退货，其他销售，其他采购，采购订单，销售订单
		/// 9，往来结算：采购，销售，采购退货，销售退货，其他销售，其他采购，预付款核销，预收款核销，预付款互转，预收款互转，标准期初采购订单，标准期初采购单，标准期初退货单，标准期初往来帐
		/// </summary>
		public int BusinessSource { get; set; }

		/// <summary>
		/// 单据检索
		/// 1，包含销售发货单，不包含订单的单据、2、包含采购收货单，不包含订单的单据、3、包含收款单、4、包含付款单、5、包含采购退货的单据、6、包含销售退货的单据
		/// </summary>
		public string BusinessParams { get; set; }

		/// <summary>
		/// 搜索
		/// </summary>
		public string Text { get; set; } = string.Empty;

		/// <summary>
		/// 是否多选, true:多选, false:单选
		/// </summary>
		public bool IsMultiple { get; set; } 
	}
}
