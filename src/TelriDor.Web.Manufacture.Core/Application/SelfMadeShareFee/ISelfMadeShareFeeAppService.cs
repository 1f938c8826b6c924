using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.OutDto;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee
{
    /// <summary>
    /// 费用分摊清单提供程序
    /// </summary>
    public interface ISelfMadeShareFeeAppService : IPassBillAppProvider, ISaveBillAppProvider<SelfMadeShareFeeIndexInputDto>, ILoadBillAppProvider<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>, INewBillAppProvider<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>, IAuditBillAppProvider<SelfMadeShareFeeIndexInputDto>
    {
        /// <summary>
        /// 根据费用清单加载自制生产领料单
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        SelfMadeShareFeeIndexOutputDto IntroduceReceiveByShareFeeBill(string ids);

    }
}
