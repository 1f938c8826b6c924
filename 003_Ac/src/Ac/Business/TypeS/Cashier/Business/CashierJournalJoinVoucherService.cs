using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System;
using System.Linq;
using Ac.Model.CashFlow;
using Ac.Model.Cashier.Bill;

namespace Ac.Business.TypeS.Cashier.Business
{
    /// <summary>
    /// 日记账与凭证勾稽关系
    /// </summary>
    public class CashierJournalJoinVoucherService : ICashierJournalJoinVoucherService
    {
        /// <summary>
        /// 取消日记账与凭证勾稽
        /// </summary>
        /// <param name="journalId">日记账Id集合</param>
        /// <returns></returns>
        public ObjResult<bool> CancelJoinVoucher(long[] journalId)
        {
            // The links are cleared by setting VoucherId to 0. The result is true if at least one
            // journal row changed, even when some of the given ids do not exist.
            return new ObjResult<bool>(
                DbManger.Updateable<Ac_Bill_Cashier_Journal_Db>().SetColumns(x => x.VoucherId, 0)
                .Where(p => journalId.Contains(p.Id)).ExecuteCommand() >= 1);
        }

        /// <summary>
        /// 日记账与凭证勾稽
        /// </summary>
        /// <param name="journalId">日记账Id</param>
        /// <param name="voucherId">凭证Id</param>
        /// <returns></returns>
        public ObjResult<bool> JoinVoucher(long journalId, long voucherId)
        {
            // The result is true only when exactly one journal row was updated. A journal id that
            // does not exist returns false.
            return new ObjResult<bool>(DbManger.Updateable<Ac_Bill_Cashier_Journal_Db>()
                .SetColumns(x => x.VoucherId, voucherId).Where(p=>p.Id == journalId).ExecuteCommand()==1);
        }

    }
}
