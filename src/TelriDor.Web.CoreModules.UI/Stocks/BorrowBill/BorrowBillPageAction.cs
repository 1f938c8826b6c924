/*
 * Registers one limit item for the borrow page: the Save permission, exposed under the parameter
 * name "save".
 */
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Stocks.BorrowBill
{
    public class BorrowBillPageAction : BasePageLimitAction<BorrowBillPowerItem>
    {
        public override List<LimitItem> GetLimitItem()
        {
            var limits = new List<LimitItem>();

            // The lambda reads this[Save] only when it is invoked, not while the list is built.
            limits.Add(new LogicItemAction(() => this[BorrowBillPowerItem.Save])
            {
                ParamName = "save"
            });

            return limits;
        }
    }
}
