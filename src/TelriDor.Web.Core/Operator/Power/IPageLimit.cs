/*
 * Returns a page's LimitItem list; the contract does not say whether the list is shared, so
 * callers should not modify it.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Core.Operator.Power
{
    public interface IPageLimit
    {
        List<LimitItem> GetLimitItem();
    }
}
