using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.PayReduceBill
{
	/// <summary>
	/// 单据查看页的参数
	/// </summary>
	public class PayReduceBillPageParams : BillPageBaseParams
	{
	}
}
