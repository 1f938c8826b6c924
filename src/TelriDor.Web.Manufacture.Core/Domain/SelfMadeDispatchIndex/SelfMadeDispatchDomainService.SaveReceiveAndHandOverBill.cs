/*
 * Saves self-made receive and hand-over bills by resolving the bill manager per call, setting
 * IfGenerate on the dto, wrapping the dto in a DefaultBillObjectMapper tagged with the matching
 * bill type, and passing it to SaveWithNoValidate. The hand-over path also stamps tenant and
 * employee ids first.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Entitys;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex
{
    public partial class SelfMadeDispatchDomainService : BillBaseDominService, ISelfMadeDispatchDomainService, ISaveBillDomainProvider<Bill_SelfMadeDispatchIndex_Entity>, ITransientDependency
    {
        /// <summary>
        /// Changes the caller's dto in place; unlike SaveHandOverBill, it sets no tenant or
        /// employee id here.
        /// </summary>
        public BillResultOutput SaveReceiveBill(SelfMadeReceiveBillIndex_SaveDto dto)
        {
            var service = IocInstance.Resolve<ISelfMadeBillManager>("");
            dto.IfGenerate = true;
            return service.SaveWithNoValidate(new DefaultBillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>(dto, Models.BillType.SELFMADE_RECEIVEBILL_VCHTYPE));
        }
        public BillResultOutput SaveHandOverBill(SelfMadeHandOverBillIndex_SaveDto dto, int EID, int TenantId)
        {
            var service = IocInstance.Resolve<ISelfMadeBillManager>("");
            // These ids are written before the mapper wraps the dto, so the saved bill carries
            // them.
            dto.TenantId = TenantId;
            dto.CurrentEID = EID;
            dto.IfGenerate = true;
            return service.SaveWithNoValidate(new DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>(dto, Models.BillType.SELFMADE_HANDOVERBILL_VCHTYPE));

        }
    }
}
