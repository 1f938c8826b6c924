using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationSaleBackBill
{
	/// <summary>
	/// 组合装销售退货单页面参数
	/// </summary>
	public class CombinationSaleBackBillPageParams : BillPageBaseParams
	{

	}
}
