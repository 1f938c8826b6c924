/*
 * Plain data holder for one virtual stock record, with no logic or validation; dates stay strings,
 * and quantity and cost price use decimal.
 */
namespace TelriDor.Web.VipModules.Core.Common.Entities
{
	public class VirtualStockEntity
	{
		public int KID { get; set; }
		public int PID { get; set; }
		public string ProduceDate { get; set; }
		public string ValidDate { get; set; }
		public int ItemID { get; set; }
		public string GoodsNumber { get; set; }
		public int CargoID { get; set; }
		public decimal Qty { get; set; }
		public int Unit { get; set; }
		public decimal CostPrice { get; set; }
		public int OrderId { get; set; }
	}
}
