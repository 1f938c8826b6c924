/*
 * Builds the cost voucher lines for SaleBackBill: stock lines from PtypeStockAtuo accounts first,
 * then cost lines from PtypeCostAuto accounts. Each is passed to ItemPtypeStockAtuoProcess with
 * the unsigned detail.CostTotal. The setup matches RetailBackBill line for line.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using System.Data.SqlClient;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using static System.ObjectMapper;
using static System.DbManger;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Sale
{
	///<summary>
	///SaleBackBill
	///<summary>
	public class SaleBackBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
			this.TemplateOrder += ItemPtypeCostAutoProcess;
		}

		protected override void ItemPtypeCostAutoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			// Only the cost line sets Direction to true. Since both amounts stay positive, this
			// flag, the account source and the 2 passed below are what set it apart from the stock
			// line.
			LineConfig.Direction = true;
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeCostAuto(this, null, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" detail.CostTotal "
			};
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 2, LineConfig, items, LineDbConfig);
		}
		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" detail.CostTotal "
			};
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}
	}
}
