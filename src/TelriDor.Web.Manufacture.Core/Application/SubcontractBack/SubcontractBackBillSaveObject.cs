/*
 * Maps a self-made receive save DTO through the base bill mapper, reporting
 * SUBCONTRACT_BACKBILL_VCHTYPE as its bill type.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractBack
{
    public class SubcontractBackBillSaveObject : BillObjectMapper<SelfMadeReceiveBillIndex_SaveDto>
    {
        /// <summary>
        /// The DTO passes unchanged to the base constructor; this class adds no state.
        /// </summary>
        public SubcontractBackBillSaveObject(SelfMadeReceiveBillIndex_SaveDto dto) : base(dto)
        {
        }

        public override BillType GetBillType()
        {
            return BillType.SUBCONTRACT_BACKBILL_VCHTYPE;
        }
    }

}
