/*
 * Contract for viewing vouchers from the cash and bank journal: list vouchers, apply a voucher
 * item, and apply a signature step to one voucher, given as a VoucherOperation value.
 */
using Ac.Model;
using Ac.Model.Cashier.Report;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams.Cashier;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 现金银行日记账查看凭证Service
    /// </summary>
    public interface ICashierJournalUsingVoucherService
    {
        List<CashierJournalUsingVoucherListDto> GetList(CashierJournalUsingVoucherQueryParams par);
        /// <summary>
        /// Takes a single voucher item DTO and reports success as a bool.
        /// </summary>
        ObjResult<bool> UsingVoucherItem(CashierJournalUsingVoucherItemDto par);
        /// <summary>
        /// 签字处理
        /// </summary>
        /// <param name="voucherId"></param>
        /// <param name="signState"></param>
        /// <returns></returns>
        ObjResult<bool> SignatureProcessing(long voucherId, VoucherOperation signState);
    }
}
