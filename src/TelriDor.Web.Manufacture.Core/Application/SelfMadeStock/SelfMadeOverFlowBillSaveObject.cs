/*
 * Internal wrapper that tags a self-made stock save DTO as an overflow bill and passes the DTO
 * unchanged to the base mapper.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    class SelfMadeOverFlowBillSaveObject : BillObjectMapper<SelfMadeStockBillIndex_SaveDto>
    {
        public SelfMadeOverFlowBillSaveObject(SelfMadeStockBillIndex_SaveDto dto) : base(dto)
        {
        }

        /// <summary>
        /// This is the only override, so all other mapping behaviour comes from BillObjectMapper.
        /// </summary>
        public override BillType GetBillType() => BillType.SELFMADE_OVERFLOW_VCHTYPE;
    }
}
