using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Sale.WtBackBill.Dtos
{
    /// <summary>
    /// 视图输入：添加或修改销售退货单
    /// </summary>
    public class WtBackBillInput :BillEntityDto
    {
       
    }
}
