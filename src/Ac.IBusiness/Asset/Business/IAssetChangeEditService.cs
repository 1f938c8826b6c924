/*
 * Contract for asset change records: load one by id, save it, and create its voucher from the same
 * model.
 */
using Ac.Model;
using Ac.Model.Asset;
using Tallenex.Model.Asset;

namespace Ac.IBusiness.Asset.Business
{
    /// <summary>
    /// 资产变动Service
    /// </summary>
    public interface IAssetChangeEditService
    {
        Ac_Bill_Asset_Change_Dto Get(long Id);

        ObjResult<bool> Save(Ac_Bill_Asset_Change_Dto par);

        ObjResult<bool> VoucherCreate(Ac_Bill_Asset_Change_Dto par);
    }
}
