using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.Save;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck
{
    /// <summary>
    /// 委外单据服务：保存、新单、加载、审核、过账
    /// </summary>
    public interface ISubcontractStockCheckAppService : IPassBillAppProvider, ISaveBillAppProvider<SubcontractStockCheckBillIndex_SaveDto>, ILoadBillAppProvider<SubcontractStockCheckBillIndex_LoadBillDto, LoadBillInputDto>, INewBillAppProvider<SubcontractStockCheckBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SubcontractStockCheckBillIndex_SaveDto>
    {
    }
}
