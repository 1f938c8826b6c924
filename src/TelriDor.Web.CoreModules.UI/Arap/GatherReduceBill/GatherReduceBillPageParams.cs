using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CoreModules.UI.Arap.GatherReduceBill
{
	/// <summary>
	/// 应收款减少单页面参数
	/// </summary>
	public class GatherReduceBillPageParams : BillPageBaseParams
	{
	}
}
