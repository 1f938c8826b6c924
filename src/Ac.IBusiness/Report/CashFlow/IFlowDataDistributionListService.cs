/*
 * Contract for the cash flow distribution list: page through vouchers, lock or unlock them, and
 * fetch one voucher's distribution details.
 */
using Ac.Model;
using Ac.Model.CashFlow.Report;
using Ac.Model.QueryParams.CashFlow;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.CashFlow
{
    public interface IFlowDataDistributionListService
    {
        List<FlowDataDistributionListDto> GetPageList(FlowDataDistributionListQueryParams par);

        /// <summary>
        /// A single call both locks and unlocks; isLock sets the direction for every given id.
        /// </summary>
        ObjResult<bool> VoucherLock(long[] voucherIds, bool isLock);

        /// <summary>
        /// 单凭证下的分摊公式分摊项目明细
        /// </summary>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        ObjResult<FlowDataDistributionDetailDto> GetBillDetails(long voucherId);
    }
}
