/*
 * Contract for loading voucher line items by voucher ids or by a template id; account user codes
 * are shown by default.
 */
using Ac.Model.QueryParams.Accounting;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting
{
    public interface IVoucherService
    {
        List<AccountingVoucherItemParsms> GetItems(long[] id, bool showAccountUserCode = true);

        List<AccountingVoucherItemParsms> GetItemsByTemplateId(long id);
    }
}
