/*
 * Ties the self-made part stock check save DTO to the generic bill mapper base and reports which
 * bill type it represents.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck.Dtos.Save;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck
{
    /// <summary>
    /// 自制件盘点单
    /// 
    /// 保存、审核
    /// </summary>
    class SelfMadeStockCheckBillSaveObject : BillObjectMapper<SelfMadeStockCheckBillIndex_SaveDto>
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dto"></param>
        public SelfMadeStockCheckBillSaveObject(SelfMadeStockCheckBillIndex_SaveDto dto)
            : base(dto) { }

        /// <summary>
        /// 返回单据类型
        /// </summary>
        public override BillType GetBillType()
        {
            // This enum member has the same name as the string the app service is registered
            // under.
            return BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE;
        }
    }
}
