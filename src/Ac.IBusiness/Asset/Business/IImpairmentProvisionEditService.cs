/*
 * Contract for impairment provision records: load one by id, save it, and create a voucher from
 * the same model, the last two reporting a bool.
 */
using Ac.Model;
using Ac.Model.Asset;

namespace Ac.IBusiness.Asset.Business
{
    /// <summary>
    /// 减值准备计提Service 
    /// </summary>
    public interface IImpairmentProvisionEditService
    {
        Ac_Bill_Asset_Impairment_Provision_Dto Get(long Id);

        ObjResult<bool> Save(Ac_Bill_Asset_Impairment_Provision_Dto par);

        ObjResult<bool> VoucherCreate(Ac_Bill_Asset_Impairment_Provision_Dto par);
    }
}
