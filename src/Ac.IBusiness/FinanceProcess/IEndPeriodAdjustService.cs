/*
 * Contract that creates end-of-period adjustment vouchers from a header and its detail rows,
 * without currency rates.
 */
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.FinanceProcess;
using System.Collections.Generic;

namespace Ac.IBusiness.FinanceProcess
{
    public interface IEndPeriodAdjustService
    {
        ObjResult<bool> CreateVouchers(EndPeriodAdjustVoucherDto index, List<EndPeriodAdjustListDto> details);
    }
}
