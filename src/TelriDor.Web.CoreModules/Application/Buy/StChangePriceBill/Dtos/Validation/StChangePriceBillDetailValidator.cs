using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill.Dtos.Validation
{
	/// <summary>
	/// 表体验证类
	/// </summary>
	public class StChangePriceBillDetailValidator : ValidatorBase
	{
	}
}
