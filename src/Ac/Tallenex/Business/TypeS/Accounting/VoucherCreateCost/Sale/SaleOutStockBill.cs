/*
 * Builds the cost voucher lines for SaleOutStockBill: a cost line from PtypeCostAuto accounts runs
 * first, then a stock line from PtypeStockAtuo accounts. Both go through ItemPtypeStockAtuoProcess
 * with the negated detail.CostTotal, with 2 for the cost line and 1 for the stock line. This is
 * the same layout RetailBill and SaleGoodsExchangeBill use.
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
	///SaleOutStockBill
	///<summary>
	public class SaleOutStockBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			this.TemplateOrder += ItemPtypeCostAutoProcess;
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
		}

		protected override void ItemPtypeCostAutoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeCostAuto(this, null, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal "
			};
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 2, LineConfig, items, LineDbConfig);
		}
		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			// Direction is true only on this stock line; the cost builder above leaves it as new
			// LineConfig(true) sets it.
			LineConfig.Direction = true;
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal "
			};
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}
	}
}
