/*
 * Wraps a self-made dispatch save DTO for the BillObjectMapper base class and reports its bill
 * type as SELFMADE_DISPATCHBILL_VCHTYPE; the constructor only passes the DTO on.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch
{
    internal class SelfMadeDispatchBillSaveObject : BillObjectMapper<SelfMadeDispatchBillIndex_SaveDto>
    {
        public SelfMadeDispatchBillSaveObject(SelfMadeDispatchBillIndex_SaveDto dto) : base(dto)
        {

        }

        public override BillType GetBillType()
        {
            return BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
        }
    }
}
