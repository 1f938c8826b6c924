/*
 * Contract for generating vouchers from business bills picked by bill type and ids, with a summary
 * mode and a preview flag.
 */
using Ac.Model;
using Ac.Model.Enum.Voucher;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    public interface ICreateVoucherService
    {
        /// <summary>
        /// 根据账期生成相应的凭证
        /// </summary>
        /// <returns></returns>
        ObjResult<List<string>> CreateVouchers(int billType, VoucherSummaryType summaryType, long[] billNumberId, bool isPreview);
    }
}
