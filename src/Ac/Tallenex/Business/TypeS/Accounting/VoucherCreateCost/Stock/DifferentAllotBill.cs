/*
 * Builds the cost voucher lines for a differently priced stock allot bill. TemplateRowSort adds
 * line producers to TemplateOrder, and the order they are added is the order the lines come out.
 * Each producer turns off the bill type check in a fresh LineConfig, sets Direction on the
 * opposite-side lines, and passes an SQL amount expression with the stock account list or a fixed
 * account code to QueryUtilis.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using Ac.IBusiness.Sys;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;


namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Stock
{
	public class DifferentAllotBill : BaseCostBill
	{

		protected override void TemplateRowSort()
		{
			// The system setting usegoodsallotintranandcheck picks one of two line sets. Both sets
			// book the Total - CostTotal difference to 1404.
			if(IocManager.Resolve<ISysConfigService>().GetConfigValue("usegoodsallotintranandcheck"))
			{
				TemplateOrder += ItemManuaSelectionProcess3;
				// Stock accounts are credited with CostTotal, while 1402 was debited with Total.
				TemplateOrder += ItemPtypeStockAtuoProcess2;
				TemplateOrder += ItemManuaSelectionProces4;
			}
			else
			{

				// Stock accounts are debited with Total and then credited with CostTotal. The
				// difference goes to 1404 as the third line.
				TemplateOrder += ItemPtypeStockAtuoProcess;
				TemplateOrder += ItemPtypeStockAtuoProcess1;
				TemplateOrder += ItemManuaSelectionProcess2;
			}
			
		}


		/// <summary>
		/// This is the same-side stock line: Direction keeps its default, and each account from
		/// PtypeStockAtuo takes detail.Total.
		/// </summary>
		protected override void ItemPtypeStockAtuoProcess()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			var list = AtypeUtilis.PtypeStockAtuo(this, null, null);
			var dbConfig = new LineDbConfig { SqlText = " detail.Total " };
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, config, list, dbConfig);
		}

		/// <summary>
		/// This is not an override, so it runs only because TemplateRowSort adds it; it books
		/// detail.CostTotal with Direction set.
		/// </summary>
		protected  void ItemPtypeStockAtuoProcess1()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			config.Direction = true;
			var list = AtypeUtilis.PtypeStockAtuo(this, null, null);
			var dbConfig = new LineDbConfig { SqlText = " detail.CostTotal " };
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, config, list, dbConfig);
		}


		protected override void ItemManuaSelectionProcess2()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			config.Direction = true;
			// With Total 100 and CostTotal 80, 1404 gets 20, so each side sums to 100; the amount
			// is negative when CostTotal exceeds Total.
			var atype = new LineDbConfig { UserCode = "1404", SqlText = "detail.Total - detail.CostTotal" };
			QueryUtilis.ProcessForTowTable(this, config, atype);
		}

		protected  void ItemManuaSelectionProcess3()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			// In this branch 1402 takes detail.Total, not the stock accounts.
			var atype = new LineDbConfig { UserCode = "1402", SqlText = "detail.Total" };
			QueryUtilis.ProcessForTowTable(this, config, atype);
		}

		/// <summary>
		/// Builds the same line as ItemPtypeStockAtuoProcess1.
		/// </summary>
		protected  void ItemPtypeStockAtuoProcess2()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			config.Direction = true;
			var list = AtypeUtilis.PtypeStockAtuo(this, null, null);
			var dbConfig = new LineDbConfig { SqlText = " detail.CostTotal " };
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, config, list, dbConfig);
		}


		/// <summary>
		/// Builds the same 1404 line as ItemManuaSelectionProcess2.
		/// </summary>
		protected  void ItemManuaSelectionProces4()
		{
			var config = new LineConfig(true);
			config.CheckBtype = false;
			config.Direction = true;
			var atype = new LineDbConfig { UserCode = "1404", SqlText = "detail.Total - detail.CostTotal" };
			QueryUtilis.ProcessForTowTable(this, config, atype);
		}
	}
}
