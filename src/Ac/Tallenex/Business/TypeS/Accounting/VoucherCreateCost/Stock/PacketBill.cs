/*
 * Builds the cost voucher lines for PacketBill from four builders added to TemplateOrder: two
 * stock-account lines, then two manual-selection lines that both use UserCode "1404". The first
 * three amount expressions branch on detail.InOrOut, while the last posts detail.TotalFee. The
 * first stock line takes InOrOut = 0 rows at CostTotal plus TotalFee. The second stock line takes
 * InOrOut = 1 rows at CostTotal.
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
	///PacketBill
	///<summary>
	public class PacketBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
			// ItemPtypeStockAtuoProcess1 is not an override, so it is added to TemplateOrder here
			// as a separate builder alongside the overridden one.
			this.TemplateOrder += ItemPtypeStockAtuoProcess1;
			this.TemplateOrder += ItemManuaSelectionProcess1;
			this.TemplateOrder += ItemManuaSelectionProcess2;
		}
		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" case
 when detail.InOrOut = 0 then(detail.costtotal + detail.totalFee)
 when detail.InOrOut = 1 then 0 end  "
			};
			// A CASE with no ELSE yields NULL for any InOrOut other than 0 or 1. For example, an
			// InOrOut = 0 row with CostTotal 50 and TotalFee 5 gives 55 here, and an InOrOut = 1
			// row gives 0.
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}

		protected void ItemPtypeStockAtuoProcess1()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			LineConfig.Direction = true;

			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" case
 when detail.InOrOut = 0 then 0
 when detail.InOrOut = 1 then detail.CostTotal end "
			};
			// For the same rows this gives 0 for the InOrOut = 0 row, and 40 for an InOrOut = 1
			// row with CostTotal 40.
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}
		protected override void ItemManuaSelectionProcess1()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			LineConfig.Direction = true;
			var LineDbConfig = new LineDbConfig() {
				UserCode = "1404",
				SqlText = $@"case
 when detail.InOrOut = 0 then detail.CostTotal
 when detail.InOrOut = 1 then -detail.CostTotal end "
			};

			// The sign follows InOrOut: the 50 row gives 50 and the 40 row gives -40. TotalFee is
			// left to ItemManuaSelectionProcess2, which reuses this UserCode.
			QueryUtilis.ProcessForTowTable(this, LineConfig, LineDbConfig);
		}

		protected override void ItemManuaSelectionProcess2()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			LineConfig.Direction = true;

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				UserCode = "1404",
				SqlText = $@" detail.TotalFee  "
			};
			QueryUtilis.ProcessForTowTable(this, LineConfig, LineDbConfig);
		}

	}
}
