using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtSendBill.Dtos
{
    /// <summary>
    /// 视图输出：添加或修改销售发货单
    /// </summary>
    public class WtSendBillOutput : BillEntityDto
    {
    }
}
