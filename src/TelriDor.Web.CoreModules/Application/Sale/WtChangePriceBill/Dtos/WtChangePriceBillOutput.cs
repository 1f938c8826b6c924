using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Sale.WtChangePriceBill.Dtos
{
    /// <summary>
    /// 视图输出：添加或修改销售调价单
    /// </summary>
    public class WtChangePriceBillOutput : BillEntityDto
    {
    }
}
