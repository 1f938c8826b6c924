/*
 * Contract for asset decrease bills: load one for editing, save booking data, and run batch
 * booking, business bill creation and voucher creation. Each batch call reports its outcome as a
 * list of strings.
 */
using Ac.Model;
using Ac.Model.Asset;
using Tallenex.Model.Asset;
using Ac.Model.Asset.Bill;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Business
{
    /// <summary>
    /// 资产清理表Serive
    /// </summary>
    public interface IAssetDecreaseBillService
    {
        /// <summary>
        /// Looks up change type info for one id and wraps it in ObjResult.
        /// </summary>
        ObjResult<Ac_Bas_Asset_Change_Type_Dto> GetAccountInfo(long id);

        Ac_Bill_Asset_Decrease_Edit_Dto Get(long Id);

        ObjResult<bool> Save(Ac_Bill_Asset_Decrease_Book_Dto par);
        
        ObjResult<List<string>> BatchBook(long[] Ids);
       
        ObjResult<List<string>> BatchCreateBusinessBill(BusinessBillDto billInfo);
        /// <summary>
        /// 执行生成凭证任务
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        ObjResult<List<string>> BatchCreateVoucher(long[] Ids);

        /// <summary>
        /// Returns an untyped object, so callers must know its shape.
        /// </summary>
        ObjResult<object> GetDepartmentInfo(long eid);
    }
}
