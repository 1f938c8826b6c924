/*
 * Contract for listing vouchers page by page and printing a set of vouchers chosen by id.
 */
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.System.Print;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    public interface IAccountingVoucherListService
    {
        /// <summary>
        /// Returns one page of vouchers and passes page-level info back through the out parameter.
        /// </summary>
        List<VoucherListDto> GetPageList(AccountingVoucherListQueryParsms par,
            int pageIndex, int pageSize, out VoucherListPageInfo other);

        PrintResultDto Print(long[] ids);
    }
}
