using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationSaleBill
{
	/// <summary>
	/// 组合装销售开单页面参数
	/// </summary>
	public class CombinationSaleBillPageParams : BillPageBaseParams
	{

	}
}
