/*
 * Contract for cashier journal entries: add a batch, optionally creating bills, modify one, check
 * atype ids, delete by id, and create vouchers in batch.
 */
using Ac.Model;
using Ac.Model.Cashier.Bill;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 日记账编辑
    /// </summary>
    public interface ICashierJournalEditService
    {
        ObjResult<bool> Add(bool isCreateBill, List<Ac_Bill_Cashier_Journal_Dto> parList);
        ObjResult<bool> Modify(Ac_Bill_Cashier_Journal_Dto par);

        ObjResult<bool> CheckAtype(int[] atypeIdArray);

        ObjResult<bool> Delete(long[] id);

        ObjResult<bool> BatchCreateVoucher(long[] ids);
        
    }
}
