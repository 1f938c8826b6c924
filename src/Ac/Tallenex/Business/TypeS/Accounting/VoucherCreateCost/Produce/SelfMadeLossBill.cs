/*
 * Builds the cost voucher lines for SelfMadeLossBill from two builders added to TemplateOrder:
 * business-type account lines, then one manual-selection line. Both post -detail.CostTotal. The
 * first reads Main_InOutStockTable_WorkShop through ItemBusinessTypeProcess. The second goes
 * through ProcessForTowTable with UserCode "500101" and sets no detailTableName.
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
	///SelfMadeLossBill
	///<summary>
	public class SelfMadeLossBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			this.TemplateOrder += ItemIndexAtypeProcess;
            this.TemplateOrder += ItemManuaSelectionProcess1;

        }

		protected override void ItemIndexAtypeProcess()
		{
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			var items = AtypeUtilis.IndexBusinessTypeAccount(this, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal ",
				detailTableName = "Main_InOutStockTable_WorkShop",
			};
			QueryUtilis.ItemBusinessTypeProcess(this, LineConfig, items, LineDbConfig);
		}

		protected override void ItemManuaSelectionProcess1()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.CheckBtype = false;
			// Only this builder sets Direction to true. The business-type builder above keeps
			// whatever value new LineConfig(true) gives it.
			LineConfig.Direction = true;

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				UserCode = "500101",
				SqlText = "-detail.CostTotal"
			};

			QueryUtilis.ProcessForTowTable(this, LineConfig, LineDbConfig);
		}
	}
}
