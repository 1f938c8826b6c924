/*
 * Wraps a self-made hand-over save DTO for the base bill mapper and reports which bill type it
 * belongs to, so the base can handle the DTO as that kind of bill.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver
{
    /// <summary>
    /// 工序交接单业务单据保存信息
    /// </summary>
    internal class SelfMadeHandOverBillSaveObject : BillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>
    {
        public SelfMadeHandOverBillSaveObject(SelfMadeHandOverBillIndex_SaveDto dto) : base(dto)
        {
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        /// <returns></returns>
        public override BillType GetBillType()
        {
            // The type is fixed for every instance, whatever the DTO holds.
            return BillType.SELFMADE_HANDOVERBILL_VCHTYPE;
        }
    }
}
