using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    /// <summary>
    /// 自制单据服务：保存、新单、加载、审核、过账
    /// </summary>
    public interface ISelfMadeStockAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeStockBillIndex_SaveDto>, ILoadBillAppProvider<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeStockBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeStockBillIndex_SaveDto>
    {
    }
}
