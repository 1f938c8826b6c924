/*
 * Contract for deleting one voucher or several by id, each call returning a string result.
 */
namespace Ac.IBusiness.Accounting
{
    public interface IDeleteVoucherService
    {
        /// <summary>
        /// 修改删除单据
        /// </summary>
        /// <returns></returns>
        string DeleteVoucherMore(long[] voucherId);

        string DeleteVoucher(long voucherId);
    }
}
