/*
 * Contract for asset entry cards: load and save one card by id, then book, create business bills
 * or create vouchers in batches, each batch returning a string list.
 */
using Ac.Model;
using Ac.Model.Asset;
using Ac.Model.Asset.Bill;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Business
{
    /// <summary>
    /// 资产登记卡Service
    /// </summary>
    public interface IAssetEntryBillService
    {
        Ac_Bill_Asset_Entry_Edit_Dto Get(long Id);

        ObjResult<bool> Save(Ac_Bill_Asset_Entry_Edit_Dto par);

        ObjResult<List<string>> BatchBook(long[] Ids);

        /// <summary>
        /// Takes a bill description object instead of an id array.
        /// </summary>
        ObjResult<List<string>> BatchCreateBusinessBill(BusinessBillDto billInfo);

        ObjResult<List<string>> BatchCreateVoucher(long[] Ids);
        
    }
}
