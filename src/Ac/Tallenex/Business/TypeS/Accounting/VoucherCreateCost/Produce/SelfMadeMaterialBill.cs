/*
 * Builds the voucher lines for a self-made material bill from two cost queries. TemplateRowSort
 * queues an index business-type line and then a product stock line on TemplateOrder. The index
 * line reads CostTotal from Main_InOutStockTable_WorkShop. The stock line reads the negated
 * CostTotal from Main_InOutStockTable, with Direction set to true.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using System.Data.SqlClient;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using static System.ObjectMapper;
using static System.DbManger;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Produce
{
	///<summary>
	///SelfMadeMaterialBill
	///<summary>
	public class SelfMadeMaterialBill: BaseCostBill
	{
		/// <summary>
		/// Handlers on TemplateOrder run in the order they are added, so swapping these two lines
		/// swaps the voucher lines.
		/// </summary>
		protected override void TemplateRowSort()
		{
			// Index line first, then the stock line.
			this.TemplateOrder += ItemIndexAtypeProcess;
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
		}

		protected override void ItemIndexAtypeProcess()
		{
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			var items = AtypeUtilis.IndexBusinessTypeAccount(this, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" detail.CostTotal ",
				detailTableName = "Main_InOutStockTable_WorkShop",
			};
			// Positive workshop cost on the default side.
			QueryUtilis.ItemBusinessTypeProcess(this, LineConfig, items, LineDbConfig);
		}

		/// <summary>
		/// The table given to PtypeStockAtuo matches detailTableName below, so the accounts and the
		/// amounts are taken from the same table.
		/// </summary>
		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			// Only this line sets Direction, which is what separates its side from the index line.
			LineConfig.Direction = true;
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, "Main_InOutStockTable");

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal ",
				detailTableName = $@"Main_InOutStockTable"
			};
			// Negated cost from Main_InOutStockTable on the opposite side; material leaves stock.
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}
	}
}
