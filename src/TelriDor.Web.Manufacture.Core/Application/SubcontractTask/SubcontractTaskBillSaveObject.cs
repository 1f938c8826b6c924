/*
 * Hands a subcontract task order save DTO to the generic bill mapper base and reports the
 * subcontract task bill type.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask
{
    public class SubcontractTaskBillSaveObject : BillObjectMapper<SubcontractTaskOrderIndex_SaveDto>
    {
        public SubcontractTaskBillSaveObject(SubcontractTaskOrderIndex_SaveDto dto) : base(dto)
        { }

        /// <summary>
        /// The type is fixed and does not depend on the wrapped DTO.
        /// </summary>
        public override BillType GetBillType()
        {
            return BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
        }
    }
}
