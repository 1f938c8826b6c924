/*
 * Contract for end-of-period adjustment: list adjustment rows for the given ids, then create
 * vouchers from a header, chosen rows and currency rates.
 */
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.FinanceProcess;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    public interface IEndPeriodAdjustService
    {
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        ObjResult<List<EndPeriodAdjustListDto>> GetList(int[] cids);

        /// <summary>
        /// The details use the same row type that GetList returns.
        /// </summary>
        ObjResult<bool> CreateVouchers(Ac.Model.FinanceProcess.EndPeriodAdjustVoucherDto index, List<EndPeriodAdjustListDto> details, List<EndPeriodAdjustRateDto> currency);
    }
}
