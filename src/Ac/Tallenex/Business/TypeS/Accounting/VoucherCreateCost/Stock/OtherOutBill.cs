/*
 * Builds the cost voucher lines for OtherOutBill in two steps. First come lines whose accounts
 * come from IndexInOrOurtStouckAccount, posted through ItemInOrOutProcess. Then come stock lines
 * from PtypeStockAtuo accounts, posted through ItemPtypeStockAtuoProcess. Both post
 * -detail.CostTotal, and only the stock builder sets Direction to true.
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
	/// OtherOutBill
	///<summary>
	public class OtherOutBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			this.TemplateOrder += ItemIndexAtypeProcess;
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
		}

		protected override void ItemIndexAtypeProcess()
		{
			var LineConfig = new LineConfig(true);

			// Accounts come from IndexInOrOurtStouckAccount instead of the
			// IndexBusinessTypeAccount used by the production bills. The same 1 is passed both
			// here and to ItemInOrOutProcess below.
			var items = AtypeUtilis.IndexInOrOurtStouckAccount(this, 1, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal "
			};

			QueryUtilis.ItemInOrOutProcess(this, 1, LineConfig, items, LineDbConfig);
		}

		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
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
