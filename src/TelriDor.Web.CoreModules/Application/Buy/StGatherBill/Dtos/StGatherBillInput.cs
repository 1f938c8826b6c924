/*
 * Empty request and output types for the retail sales receipt bill; the request inherits every
 * member from BillEntityDto.
 */
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Buy.StGatherBill.Dtos
{
	/// <summary>
	/// 请求数据对象（收零销售收款单）
	/// </summary>
	public class StGatherBillInput : BillEntityDto
	{
	}

	public class StGatherBillOutput
	{

	}
}
