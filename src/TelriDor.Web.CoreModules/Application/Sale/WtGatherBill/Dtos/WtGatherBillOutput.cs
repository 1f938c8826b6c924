using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtGatherBill.Dtos
{
    /// <summary>
    /// 视图输出：添加或修改销售收款单
    /// </summary>
    public class WtGatherBillOutput : BillEntityDto
    {
    }
}
