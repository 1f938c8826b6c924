/*
 * Appends three voucher steps to TemplateOrder in this order: stock-account lines from detail
 * totals, the 1404 template item through ProcessForAllotBackBill, then the 1402 template item
 * summed from Main_InOutStockTable_Allot. Each step fills a LineConfig and a LineDbConfig and
 * passes them to QueryUtilis.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;


namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Stock
{
	/// <summary>
	/// 库存调拨发货单生成凭证
	/// </summary>
	public class AllotBackBill : BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			TemplateOrder += ItemPtypeStockAtuoProcess;
			TemplateOrder += ItemManuaSelectionProcess1;
			TemplateOrder += ItemManuaSelectionProcess2;
		}

		protected override void ItemPtypeStockAtuoProcess()
		{
			var config = new LineConfig (true);
			var list = AtypeUtilis.PtypeStockAtuo (this, null, null);
			var dbConfig = new LineDbConfig { SqlText = " detail.Total " };
			// Type 1 matches each item's Aid against the accountitemid column of the product's
			// stock type, and totals are the positive detail.Total.
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, config, list, dbConfig);
		}

		protected override void ItemManuaSelectionProcess1()
		{
			var config = new LineConfig(true);
			var dbConfig = new LineDbConfig { UserCode = "1404"};

			QueryUtilis.ProcessForAllotBackBill(this, config, dbConfig);
		}

		protected override void ItemManuaSelectionProcess2()
		{
			var config = new LineConfig(true);
			config.Direction = true;
			// Overriding detailTableName makes ProcessForTowTable join the Allot table instead of
			// the bill's own detail table.
			var dbConfig = new LineDbConfig { UserCode = "1402", SqlText = "-detail.CostTotal", detailTableName = "Main_InOutStockTable_Allot" };
			QueryUtilis.ProcessForTowTable(this, config, dbConfig);
		}
	}
}
