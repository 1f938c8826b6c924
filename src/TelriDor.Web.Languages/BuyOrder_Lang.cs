namespace TelriDor.Web.Languages
{
	/// <summary>
	/// Messages for generating purchase orders, including the case where the setting that creates
	/// them from sales orders is off.
	/// </summary>
	public class BuyOrder_Lang
	{
		/// <summary>
		///未启用系统配置“销售订单自动生成采购订单”
		/// </summary>
		public const string BuyOrder_Off_BuyOrderGenerateOnSaleOrder = "未启用系统配置“销售订单自动生成采购订单”";


		/// <summary>
		///生成采购订单失败
		/// </summary>
		public const string BuyOrder_GenerateFailure = "生成采购订单失败";




		/// <summary>
		///生成采购订单失败
		/// </summary>
		public const string BuyOrder_GenerateFailure_NotStockInfo = "生成采购订单失败,获取仓库信息失败";




    }
}
