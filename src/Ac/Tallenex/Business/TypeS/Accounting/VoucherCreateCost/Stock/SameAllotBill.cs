/*
 * Builds the cost voucher lines for SameAllotBill: a manual-selection line with UserCode "1402"
 * through ProcessForTowTable, then stock lines from PtypeStockAtuo accounts through
 * ItemPtypeStockAtuoProcess. Both post the unsigned detail.CostTotal with CheckBtype turned off.
 * Only the stock line sets Direction to true.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using System.Data.SqlClient;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using static System.ObjectMapper;
using static System.DbManger;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Stock
{
	///<summary>
	///SameAllotBill
	///<summary>
	public class SameAllotBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			// The manual line is added before the stock line, the reverse of the order in which
			// the two methods are declared.
			this.TemplateOrder += ItemManuaSelectionProcess1;
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
		}

		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			LineConfig.Direction = true;
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" detail.CostTotal "
			};
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}

		protected override void ItemManuaSelectionProcess1()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			var LineDbConfig = new LineDbConfig() {
				UserCode = "1402",
				SqlText = "detail.CostTotal"
			};

			QueryUtilis.ProcessForTowTable(this, LineConfig, LineDbConfig);
		}

	}
}
