using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.MVC;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationSaleBill
{
	/// <summary>
	/// 组合装销售开单页面参数
	/// </summary>
	public class CombinationSaleBillPageParams : BillPageBaseParams
	{

	}
}
