/*
 * Wraps a subcontract fee save DTO for the shared bill mapping base class and fixes its bill type
 * to SUBCONTRACT_FEEBILL_VCHTYPE, the type the app service uses when loading bills for audit.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractFee
{
    public class SubcontractFeeBillSaveObject : BillObjectMapper<SubcontractShareFeeIndex_SaveDto>
    {
        public SubcontractFeeBillSaveObject(SubcontractShareFeeIndex_SaveDto dto) : base(dto)
        {

        }


        public override BillType GetBillType()
        {
            return BillType.SUBCONTRACT_FEEBILL_VCHTYPE;
        }
    }
}
