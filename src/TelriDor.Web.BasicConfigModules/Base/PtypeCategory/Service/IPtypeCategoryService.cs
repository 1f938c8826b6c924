/*
 * Internal contract: DoSave returns nothing while DoDelete returns a bool, both taking a
 * PtypeCategoryDto.
 */
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory.Service
{
    internal interface IPtypeCategoryService
    {
        void DoSave(PtypeCategoryDto dto);

        bool DoDelete(PtypeCategoryDto dto);
    }
}
