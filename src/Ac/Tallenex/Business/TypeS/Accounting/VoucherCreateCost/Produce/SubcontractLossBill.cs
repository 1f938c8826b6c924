/*
 * Builds the cost voucher lines for SubcontractLossBill: business-type account lines first, then
 * one manual-selection line. Both post -detail.CostTotal read from
 * Main_InOutStockTable_Subcontract. The first goes through ItemBusinessTypeProcess with accounts
 * from IndexBusinessTypeAccount. The second goes through ProcessForTowTable with UserCode "140801"
 * and Direction set to true.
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
	///SubcontractLossBill
	///<summary>
	public class SubcontractLossBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			this.TemplateOrder += ItemIndexAtypeProcess;
            this.TemplateOrder += ItemManuaSelectionProcess1;
        }

		protected override void ItemIndexAtypeProcess()
		{
			var LineConfig = new LineConfig(true);
			var items = AtypeUtilis.IndexBusinessTypeAccount(this, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal ",
				detailTableName = "Main_InOutStockTable_Subcontract",
			};
			QueryUtilis.ItemBusinessTypeProcess(this, LineConfig, items, LineDbConfig);
		}

        protected override void ItemManuaSelectionProcess1()
        {
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.Direction = true;

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				UserCode = "140801",
				SqlText = "-detail.CostTotal",
				detailTableName = "Main_InOutStockTable_Subcontract",
			};

			QueryUtilis.ProcessForTowTable(this, LineConfig, LineDbConfig);
		}
    }
}
