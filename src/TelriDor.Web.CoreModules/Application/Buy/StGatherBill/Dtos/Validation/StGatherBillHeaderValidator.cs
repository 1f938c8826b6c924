using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.StGatherBill.Dtos.Validation
{
	/// <summary>
	/// 表头验证类
	/// </summary>
    public class StGatherBillHeaderValidator : ValidatorBase
    {

    }
}
