/*
 * Internal wrapper that tags a self-made stock save DTO as a loss bill and hands the DTO unchanged
 * to the base mapper.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    class SelfMadeLossBillSaveObject : BillObjectMapper<SelfMadeStockBillIndex_SaveDto>
    {
        public SelfMadeLossBillSaveObject(SelfMadeStockBillIndex_SaveDto dto) : base(dto)
        {
        }

        /// <summary>
        /// This override is the only difference from SelfMadeOverFlowBillSaveObject.
        /// </summary>
        public override BillType GetBillType() => BillType.SELFMADE_LOSS_VCHTYPE;
    }
}
