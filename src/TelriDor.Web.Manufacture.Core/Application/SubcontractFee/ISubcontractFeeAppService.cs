/*
 * Declares the subcontract fee bill service on the shared bill providers, using
 * SubcontractShareFeeIndex_SaveDto for saving and auditing and
 * Bill_SubcontractShareFeeIndex_LoadBillDto for loading and new bills.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractFee
{
    public interface ISubcontractFeeAppService
        : ISaveBillAppProvider<SubcontractShareFeeIndex_SaveDto>,
        ILoadBillAppProvider<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>,
        INewBillAppProvider<Bill_SubcontractShareFeeIndex_LoadBillDto, LoadBillInputDto>,
        IAuditBillAppProvider<SubcontractShareFeeIndex_SaveDto>, IPassBillAppProvider
    {
        /// <summary>
        /// Loads a bill for auditing; the detail id is an int while the bill id is a long.
        /// </summary>
        Bill_SubcontractShareFeeIndex_LoadBillDto LoadAuditBill(long billnumberID, int DetailID);

        Bill_SubcontractShareFeeIndex_LoadBillDto LoadAllModifyBill(long billnumberid, BillType billType);

        /// <summary>
        /// Import takes the save DTO as its input and reports through ResultInfo rather than
        /// through a bill handle result.
        /// </summary>
        ResultInfo ImportBill(SubcontractShareFeeIndex_SaveDto importInput);
    }
}
