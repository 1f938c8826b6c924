using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.Save;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock
{
    /// <summary>
    /// 委外单据服务：保存、新单、加载、审核、过账
    /// </summary>
    public interface ISubcontractStockAppService : IPassBillAppProvider, ISaveBillAppProvider<SubcontractStockBillIndex_SaveDto>, ILoadBillAppProvider<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SubcontractStockBillIndex_SaveDto>
    {
    }
}
