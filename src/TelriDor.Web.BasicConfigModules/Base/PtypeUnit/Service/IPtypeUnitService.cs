/*
 * Internal contract: DoSave and DoDelete both take a PtypeUnitDto and return nothing.
 */
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service
{
    internal interface IPtypeUnitService
    {
        void DoSave(PtypeUnitDto dto);

        void DoDelete(PtypeUnitDto dto);
    }
}
