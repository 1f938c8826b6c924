/*
 * Ties the self-made task order save DTO to the shared bill mapper base and reports bill type 701
 * for it.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos.GenBill;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    public class SelfMadeTaskBillSaveObject : BillObjectMapper<SelfMadeTaskOrderIndex_SaveDto>
    {
        /// <summary>
        /// 自制任务单的单据类型
        /// </summary>
        private const int SelfMadeTaskBillTypeID = 701;

        /// <summary>
        /// Hands the save DTO straight to the base mapper; this class keeps no state of its own.
        /// </summary>
        public SelfMadeTaskBillSaveObject(SelfMadeTaskOrderIndex_SaveDto dto) : base(dto) { }
        public override BillType GetBillType()
        {
            // Converts the fixed type number 701 to BillType.
            return (BillType)SelfMadeTaskBillTypeID;
        }


    }


}
