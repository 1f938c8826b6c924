/*
 * Contract that saves an asset edit model and returns a long wrapped in ObjResult.
 */
using Ac.Model;
using Ac.Model.Asset;
using Tallenex.Model.Asset;

namespace Ac.IBusiness.Asset.Basic
{
    public interface IAssetService
    {
        ObjResult<long> Save(Ac_Bas_Asset_Edit_Dto par);
    }
}
