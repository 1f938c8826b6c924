/*
 * Contract that queries the business bills linked to vouchers and returns them as a list of rows.
 */
using Ac.Model.Accounting;
using Ac.Model.Bill;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    /// <summary>
    /// 凭证/查询/往来对账表 Service
    /// </summary>
    public interface IVoucherBusinessBillListService
    {
        List<VoucherBusinessBillListDto> BillQuery(VoucherBusinessBillDto par);
    }
}
