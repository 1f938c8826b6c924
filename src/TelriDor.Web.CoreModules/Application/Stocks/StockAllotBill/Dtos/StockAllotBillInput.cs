using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill.Dtos
{
    /// <summary>
    /// 仓库调拨单输入Dto  
    /// </summary>
    public class StockAllotBillInput : BillInputDto
    { 
        
    }
}
