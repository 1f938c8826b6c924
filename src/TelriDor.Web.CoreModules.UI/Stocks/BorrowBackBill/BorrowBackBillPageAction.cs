/*
 * Supplies the borrow-back page's limit items: each call returns a new, empty list, so no limit
 * items are registered here.
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.BorrowBackBill
{
    public class BorrowBackBillPageAction : BasePageLimitAction<BorrowBackBillPowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var limits = new List<LimitItem>();
            return limits;
        }
    }
}
