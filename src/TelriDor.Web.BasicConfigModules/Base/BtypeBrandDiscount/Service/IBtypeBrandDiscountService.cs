/*
 * Internal by default; Save returns an int and Copy a bool, both taking a brand discount DTO.
 */
using TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.BtypeBrandDiscount.Service
{
    interface IBtypeBrandDiscountService
    {
        int Save(BtypeBrandDiscountDto dto);

        bool Copy(BtypeBrandDiscountDto dto);
    }
}
