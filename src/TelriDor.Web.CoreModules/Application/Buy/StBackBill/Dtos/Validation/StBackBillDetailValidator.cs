using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.StBackBill.Dtos.Validation
{
	/// <summary>
	/// 表体验证类
	/// </summary>
	public class StBackBillDetailValidator : ValidatorBase
	{
	}
}
