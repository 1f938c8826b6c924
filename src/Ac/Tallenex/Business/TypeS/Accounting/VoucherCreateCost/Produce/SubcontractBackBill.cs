/*
 * Builds the cost voucher lines for SubcontractBackBill from three builders, in this order:
 * business-type lines over Main_InOutStockTable_Subcontract, one computed line, then stock lines
 * over Main_InOutStockTable with the CostTotal negated. Unlike the other builders, the computed
 * line runs its own SQL through Ado.SqlQuery and adds the result with AddDetailLine. Its
 * LineConfig is mapped from the template item stored under "140802". The bill's billDataStart and
 * billDataEnd are bound into that query as the date range.
 */
using Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
using System.Data.SqlClient;
using System.Linq;
using Ac.Business.TypeS.Accounting.VoucherCreateCost;
using static System.ObjectMapper;
using static System.DbManger;
using Ac.Model.Accounting.VoucherCreate;
using Ac.Business.TypeS.Accounting.VoucherCreateCost.Utilities;
namespace Tallenex.Business.TypeS.Accounting.VoucherCreateCost.Produce
{
	///<summary>
	///SubcontractBackBill
	///<summary>
	public class SubcontractBackBill: BaseCostBill
	{
		protected override void TemplateRowSort()
		{
			this.TemplateOrder += ItemIndexAtypeProcess;
			this.TemplateOrder += ItemManuaSelectionProcess1;
			this.TemplateOrder += ItemPtypeStockAtuoProcess;
		}

		protected override void ItemIndexAtypeProcess()
		{
			var LineConfig = new LineConfig(true);
			var items = AtypeUtilis.IndexBusinessTypeAccount(this, null);

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" detail.CostTotal ",
				detailTableName = "Main_InOutStockTable_Subcontract",
			};
			QueryUtilis.ItemBusinessTypeProcess(this, LineConfig, items, LineDbConfig);
		}

		protected override void ItemManuaSelectionProcess1()
		{
			// 基础信息行配置
			var LineConfig = templateItemsDic["140802"].Mapping<LineConfig>();

			// Both sums cover only rows with billtype 805, RedWord = 0 and BillDate inside the
			// inclusive range. For example, stock rows summing 300 and subcontract rows summing
			// 100 give @total = -300, @total1 = 100 and Total = -400. With no matching rows both
			// SUMs are NULL, and ISNULL turns Total into 0.
			var sqlText =
                @"	DECLARE @total NUMERIC(28,10),@total1 NUMERIC(28,10)
              select @total = -sum(CostTotal) from Main_InOutStockTable where  BillDate >= @DataStart AND BillDate <= @DataEnd and billtype = 805 and RedWord = 0
	          select @total1 = sum(CostTotal) from Main_InOutStockTable_Subcontract where  BillDate >= @DataStart AND BillDate <= @DataEnd  and billtype = 805  and RedWord = 0
	          select ISNULL(@total,0)-ISNULL(@total1,0) as Total";

			var LineDataConfig = Ado.SqlQuery<LineData>(sqlText,new
			{
				DataStart = this.billDataStart,
				DataEnd = this.billDataEnd
			});
			
			AddDetailLine(LineConfig, LineDataConfig);

		}
		protected override void ItemPtypeStockAtuoProcess()
		{
			// 基础信息行配置
			var LineConfig = new LineConfig(true);
			LineConfig.Direction = true;
			// 批量设置会计科目
			var items = AtypeUtilis.PtypeStockAtuo(this, null, "Main_InOutStockTable");

			// 借贷方向明细查询
			var LineDbConfig = new LineDbConfig() {
				SqlText = $@" -detail.CostTotal ",
				detailTableName = $@"Main_InOutStockTable"
			};
			QueryUtilis.ItemPtypeStockAtuoProcess(this, 1, LineConfig, items, LineDbConfig);
		}
	}
}
