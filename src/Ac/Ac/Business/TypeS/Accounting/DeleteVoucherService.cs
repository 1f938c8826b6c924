/*
 * Deletes one or several accounting vouchers by id, handing each call to a new VoucherService and
 * returning that service's message string.
 */
using Ac.IBusiness.Accounting;
using Ac.Business.Core.Bill;
using Ac.Business.Core.Bill.Voucher;

namespace Ac.Business.TypeS.Accounting
{
    /// <summary>
    /// 删除会计凭证
    /// </summary>
    public class DeleteVoucherService : IDeleteVoucherService
    {
        /// <summary>
        /// 根据凭证编号删除会计凭证
        /// </summary>
        /// <param name="voucherId"></param>
        /// <returns>string.Empty 表示成功 否则为错误信息</returns>
        public string DeleteVoucher(long voucherId)
        {
            // A fresh VoucherService is created per call, and its string result is returned
            // unchanged.
            var svc = new Ac.Business.Core.Bill.Voucher.VoucherService();
            return svc.DeleteVoucher(voucherId);
        }

        /// <summary>
        /// 根据凭证编号删除多张会计凭证
        /// </summary>
        public string DeleteVoucherMore(long[] voucherId)
        {
            var svc = new Ac.Business.Core.Bill.Voucher.VoucherService();
            return svc.DeleteVoucherMore(voucherId);
        }
    }
}
