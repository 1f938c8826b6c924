using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.StBackBill.Dtos.Validation
{
	/// <summary>
	/// 表头验证类
	/// </summary>
    public class StBackBillHeaderValidator : ValidatorBase
    {

    }
}
