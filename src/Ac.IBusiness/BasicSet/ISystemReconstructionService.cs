/*
 * Contract that rebuilds system data from the given rebuild parameters.
 */
using Ac.Model;
using Ac.Model.QueryParams;

namespace Ac.IBusiness.BasicSet
{
    public interface ISystemReconstructionService
    {
        ObjResult<bool> ReBuild(SystemReconstructionParams buildParams);
    }
}
