/*
 * Answers authority checks for the combination order page. The controller's class attribute uses
 * it with SeePage, and its methods use SaveDraft and Stop. Page access is decided by IsVisit using
 * the bill number from the page parameters, while every other listed action returns one fixed
 * LimitSetting flag.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Models;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Sale.CombinationBill.CombinationOrderBill
{
    /// <summary>
    /// 组合订单限制实现
    /// </summary>
    public class CombinationOrderBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency
    {
        public CombinationOrderBillLimitValidator()
        {
        }

        /// <summary>
        /// 权限判定
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
        {
            // The request's limit value is cast to this page's item enum; any value not handled by
            // the switch falls through to true and is allowed.
            CombinationOrderBillPagePowerItem limit = (CombinationOrderBillPagePowerItem)data.LimitEnum;
            switch (limit)
            {
                case CombinationOrderBillPagePowerItem.SeePage:
                    var pageParams = data.PageParams as CombinationOrderPageParams;
                    // Page viewing passes the bill type, the requested bill number, a fixed
                    // string, the bill authority, false and the view authority to IsVisit, which
                    // makes the decision.
                    return this.IsVisit(
                        (int)BillType.COMBINATION_ORDERBILL_VCHTYPE,
                        pageParams.BillNumberId,
                        "Bill_OrderIndex",
                        LimitSetting.LIMIT_COMBINATION_ORDER_BILL,
                        false,
                        LimitSetting.LIMIT_COMBINATION_ORDER_VIEW);
                // Each remaining action maps to exactly one setting: Save is guarded by SaveDraft,
                // and both stop methods by Stop.
                case CombinationOrderBillPagePowerItem.SaveDraft:
                    return LimitSetting.LIMIT_COMBINATION_ORDER_BILL;
                case CombinationOrderBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_COMBINATION_ORDER_DELETE;
                case CombinationOrderBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_COMBINATION_ORDER_PRINT;
                case CombinationOrderBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_COMBINATION_ORDER_EXPORT;
                case CombinationOrderBillPagePowerItem.Stop:
                    return LimitSetting.LIMIT_COMBINATION_ORDER_STOP;
            }
            return true;
        }

    }
}
