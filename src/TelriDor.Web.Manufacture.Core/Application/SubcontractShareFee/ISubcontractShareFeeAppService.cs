/*
 * Declares the subcontract share fee service: the shared bill providers over
 * SubcontractShareFeeIndexInPutDto and SubcontractShareFeeIndexOutPutDto, plus two ways to bring
 * source rows into a bill.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee
{
    public interface ISubcontractShareFeeAppService
        : ISaveBillAppProvider<SubcontractShareFeeIndexInPutDto>,
        ILoadBillAppProvider<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>,
        INewBillAppProvider<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>,
        IAuditBillAppProvider<SubcontractShareFeeIndexInPutDto>, IPassBillAppProvider
    {
        /// <summary>
        /// Both introduce methods take the source ids as a single string and return the share fee
        /// output DTO.
        /// </summary>
        SubcontractShareFeeIndexOutPutDto IntroduceSubcontractReceive(string ids);

        SubcontractShareFeeIndexOutPutDto IntroduceSubcontractFee(string ids);
    }
}
