using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck
{
    /// <summary>
    /// 自制单据服务：保存、新单、加载、审核、过账
    /// </summary>
    public interface ISelfMadeStockCheckAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeStockCheckBillIndex_SaveDto>, ILoadBillAppProvider<SelfMadeStockCheckBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeStockCheckBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeStockCheckBillIndex_SaveDto>
    {
    }
}
