using System.Collections.Generic;
using Ac.Model.Cashier.Report;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 出纳日记账关联凭证
    /// </summary>
    public interface ICashierJournalJoinVoucherService
    {
        /// <summary>
        /// 列表
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        List<CashierJournalJoinVoucherListDto> GetList(Model.QueryParams.Cashier.CashierJournalJoinVoucherQueryParams par);

        /// <summary>
        /// 关联凭证
        /// </summary>
        /// <param name="journalId"></param>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        ObjResult<bool> JoinVoucher(long journalId, long voucherId);

        /// <summary>
        /// 取消关联
        /// </summary>
        /// <param name="journalId"></param>
        /// <returns></returns>
        ObjResult<bool> CancelJoinVoucher(long[] journalId);
    }
}
