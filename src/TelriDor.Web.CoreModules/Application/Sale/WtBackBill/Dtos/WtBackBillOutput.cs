using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtBackBill.Dtos
{
    /// <summary>
    /// 视图输出：添加或修改销售退货单
    /// </summary>
    public class WtBackBillOutput : BillEntityDto
    {
    }
}
