/*
 * Wraps a subcontract material save DTO in the generic bill mapper and tags it with the
 * subcontract material bill type.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.Save;
using TelriDor.Web.Models;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial
{
    /// <summary>
    /// 委外用料单对象类型
    /// </summary>
    public class SubcontractMaterialBillSaveObject : BillObjectMapper<SubcontractMaterialBillIndex_SaveDto>
    {
        /// <summary>
        /// Passes the DTO straight to the base mapper without checking it.
        /// </summary>
        public SubcontractMaterialBillSaveObject(SubcontractMaterialBillIndex_SaveDto dto) : base(dto)
        {
        }

        /// <summary>
        /// Returns the same constant for every instance, whatever the DTO holds.
        /// </summary>
        public override BillType GetBillType()
        {
            return BillType.SUBCONTRACT_MATERIALBILL_VCHTYPE;
        }
    }
}
