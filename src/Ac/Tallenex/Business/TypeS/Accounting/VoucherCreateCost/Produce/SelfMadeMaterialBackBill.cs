/*
 * Builds the cost voucher lines for SelfMadeMaterialBackBill with two builders, stock lines first
 * and business-type lines second. The stock builder picks accounts with PtypeStockAtuo over
 * Main_InOutStockTable and posts the unsigned detail.CostTotal. The business-type builder posts
 * -detail.CostTotal from Main_InOutStockTable_WorkShop with Direction set to true. No
 * manual-selection line is added for this bill.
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
	///SelfMadeMaterialBackBill
	///<summary>
	public class SelfMadeMaterialBackBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			// The stock builder is added first even though ItemIndexAtypeProcess is declared first
			// in the class. The order of these += lines, not the declaration order, sets their
			// order in TemplateOrder.
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
			this.TemplateOrder += ItemIndexAtypeProcess;
		}

		protected override void ItemIndexAtypeProcess()
		{
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			LineConfig.Direction = true;
			var items = AtypeUtilis.IndexBusinessTypeAccount(this, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal ",
				detailTableName = "Main_InOutStockTable_WorkShop",
			};
			QueryUtilis.ItemBusinessTypeProcess(this, LineConfig, items, LineDbConfig);
		}

		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, "Main_InOutStockTable");

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" detail.CostTotal ",
				detailTableName = $@"Main_InOutStockTable"
			};
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}
	}
}
