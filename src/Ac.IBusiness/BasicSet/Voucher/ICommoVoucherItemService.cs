/*
 * Contract that loads the item lines of one common voucher by its id.
 */
using Ac.Model.QueryParams.BaseInfo;
using System.Collections.Generic;

namespace Ac.IBusiness.BasicSet.Voucher
{
    /// <summary>
    /// 常用凭证明细
    /// </summary>
    public interface ICommoVoucherItemService
    {
        List<BasCommonVoucherItemParsms> GetItems(long id);
    }
}
