/*
 * Builds the cost voucher lines for this bill by appending two steps to TemplateOrder:
 * stock-account lines first, then the template line stored under 1402. Each step fills a
 * LineConfig and hands it to a QueryUtilis method, which queries the amounts and adds the lines to
 * this bill.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Stock
{
	/// <summary>
	/// 库存调拨收货单生成
	/// </summary>
	public class AllotAcceptBill : BaseCostBill
	{

		protected override void TemplateRowSort()
		{
			TemplateOrder += ItemPtypeStockAtuoProcess;
			TemplateOrder += ItemManuaSelectionProcess1;
		}

		protected override void ItemPtypeStockAtuoProcess()
		{
			var config = new LineConfig(true);
			// Turning CheckBtype off keeps main.bid out of the selected and grouped columns, so
			// the lines are not split by bid.
			config.CheckBtype = false;
			var list = AtypeUtilis.PtypeStockAtuoForAllotAcceptBill(this, null, null);
			QueryUtilis.ItemPtypeStockAtuoProcessForAllotAcceptBill(this, config, list);
		}

		protected override void ItemManuaSelectionProcess1()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			config.Direction = true;
			// The leading minus makes the summed header CostTotal come out negated.
			var atype = new LineDbConfig { UserCode = "1402", SqlText = "-main.CostTotal" };
			QueryUtilis.ItemManuaSelectionProcessForAllotAcceptBill(this, config, atype);
		}
	}
}
