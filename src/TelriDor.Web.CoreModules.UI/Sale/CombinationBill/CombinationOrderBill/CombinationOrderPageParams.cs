/*
 * Page parameters for the combination order page, adding an integer IsStop to the shared bill page
 * parameters.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationOrderBill
{
	/// <summary>
	/// 组合装订单页面参数
	/// </summary>
	public class CombinationOrderPageParams : BillPageBaseParams
	{
		public int IsStop { get; set; }
	}
}
