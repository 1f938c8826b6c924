/*
 * Decides access to the self-made stock check bill page and its actions. Invoke casts the
 * requested limit to SelfMadeCheckBillPagePowerItem and maps it to LimitSetting flags. Viewing the
 * page goes through IsVisit with the bill id from the page parameters, and any unlisted item is
 * denied. DataBind exposes the six flags to the page under fixed keys.
 */
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeCheck
{
    using Galbenia.Dependency;
    using TelriDor.Web.Core.Operator;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Models;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Operator.Power;

    /// <summary>
    /// 验证器
    /// </summary>
    public class SelfMadeCheckBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Invoke(ILimitData data)
        {
            // The cast assumes LimitEnum holds a SelfMadeCheckBillPagePowerItem value.
            var limitItem = (SelfMadeCheckBillPagePowerItem)data.LimitEnum;
            if (limitItem == SelfMadeCheckBillPagePowerItem.SeePage)
            {
                // The as cast yields null for page parameters of any other type, and reading
                // BillNumberId would then throw a NullReferenceException.
                var pageParamE = data.PageParams as SelfMadeCheckBillPageParams;
                // The last argument is true when the operator holds either the view right or the
                // modify right.
                return IsVisit(
                    (int)BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE,
                    pageParamE.BillNumberId,
                    "Bill_SelfMadeStockCheckIndex",
                    LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL,
                    true,
                    LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_VIEW || LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_MODIFY);
            }
            if (limitItem == SelfMadeCheckBillPagePowerItem.SaveDraft)
            {
                // Saving a draft needs either the base bill right or the modify right.
                return LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL || LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_MODIFY;
            }
            if (limitItem == SelfMadeCheckBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_MODIFY;
            }
            if (limitItem == SelfMadeCheckBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_DELETE;
            }
            if (limitItem == SelfMadeCheckBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_PRINT;
            }
            if (limitItem == SelfMadeCheckBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_EXPORT;
            }
            // Any power item not matched above is denied.
            return false;
        }

        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public BinderLimitList DataBind(IPageController controller)
        {
            // The page reads the flags under these six key names.
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADESTOCKCHECK_BILL_DELETE);
            return list;
        }
    }
}
