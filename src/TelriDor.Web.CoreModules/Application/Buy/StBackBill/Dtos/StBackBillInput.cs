/*
 * Empty request and output types for the retail return bill; the request takes everything from
 * BillEntityDto.
 */
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.StBackBill.Dtos
{
	/// <summary>
	/// 请求数据对象（零售退货单）
	/// </summary>
	public class StBackBillInput : BillEntityDto
	{
	}

	public class StBackBillOutput
	{

	}
}
