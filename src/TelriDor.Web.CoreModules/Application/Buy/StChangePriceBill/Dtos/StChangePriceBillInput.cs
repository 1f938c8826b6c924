/*
 * Empty request and output types for the price adjustment bill; the request inherits all members
 * from BillEntityDto.
 */
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill.Dtos
{
	/// <summary>
	/// 请求数据对象（价格调整单）
	/// </summary>
	public class StChangePriceBillInput : BillEntityDto
	{
	}

	public class StChangePriceBillOutput
	{

	}
}
