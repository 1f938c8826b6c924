/*
 * Appends two voucher steps to TemplateOrder: the template line stored under 1901 first, then the
 * per-stock-account lines. Both sum the negated detail.CostTotal with bid grouping switched off,
 * and only the stock-account step sets Direction.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;

namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Stock
{
	/// <summary>
	/// 报溢
	/// </summary>
	public class LoseBill: BaseCostBill
	{

		protected override void TemplateRowSort()
		{
			TemplateOrder += ItemManuaSelectionProcess1;
			TemplateOrder += ItemPtypeStockAtuoProcess;
		}

		protected override void ItemManuaSelectionProcess1()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			var atype = new LineDbConfig { UserCode = "1901",SqlText=" -detail.CostTotal"};
			QueryUtilis.ProcessForTowTable(this, config, atype);
		}
		protected override void ItemPtypeStockAtuoProcess()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			config.Direction = true;
			var list = AtypeUtilis.PtypeStockAtuo(this, null, null);
			// Type 1 matches each item's Aid against the accountitemid column of the product's
			// stock type.
			var dbConfig = new LineDbConfig { SqlText = " -detail.CostTotal" };
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, config, list, dbConfig);
		}
	}
}
