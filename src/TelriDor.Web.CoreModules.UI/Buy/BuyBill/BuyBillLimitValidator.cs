/*
 * Decides whether the current operator may perform an action on a buy bill page by mapping the
 * requested page power item to a limit setting flag. DataBind pairs resource keys with the buy
 * limit settings for the page. Invoke reads the page parameters and the power item from ILimitData
 * and returns the matching flag. An Ini value of 1 overrides every item, viewing the page is
 * checked through the base IsVisit, and items without a branch are allowed.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using System;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyBill
{
    public class BuyBillLimitValidator : ValidatorIsVisit, ILimitValidator,ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyBillLimitValidator()
            : base()
        { }

        /// <summary>
        /// Each entry pairs a resource key with the current value of its flag, so the list reflects
        /// the settings at call time.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_BUY_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_BUY_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_EXPORT);
            list.AddItems("LimitSetting_IMPORT", LimitSetting.LIMIT_BUY_IMPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_DELETE);
            return list;
        }

        public bool Invoke(ILimitData data)
        {
            // Precondition: PageParams must be a BuyBillPageParams; with any other type the cast
            // yields null and the next line throws.
            BuyBillPageParams param = data.PageParams as BuyBillPageParams;

            // Checked before the power item, so an Ini of 1 returns the initial search setting for
            // every item, including Delete or Print.
            if (param.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            BuyBillPagePowerItem item = (BuyBillPagePowerItem)data.LimitEnum;
            if (item == BuyBillPagePowerItem.SeePage)
            {
                // Page access is decided by the base IsVisit, which gets the bill number id, the
                // Bill_BuyIndex key and the bill, load and view flags.
                return base.IsVisit(34, param.BillNumberId, "Bill_BuyIndex", LimitSetting.LIMIT_BUY_BILL, LimitSetting.LIMIT_BUY_LOAD, LimitSetting.LIMIT_BUY_VIEW,true);
            }
            else if (item == BuyBillPagePowerItem.SaveDraft)
            {
                // An id above zero means an existing bill, so saving a draft needs the modify
                // right; an id of 0 or less needs the bill entry right.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_BUY_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_BUY_BILL;
                }
            }
            else if (item == BuyBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_BUY_MODIFY;
            }
            else if (item == BuyBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_BUY_PASS;
            }
            else if (item == BuyBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_BUY_LOAD;
            }
            else if (item == BuyBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_BUY_DELETE;
            }
            else if (item == BuyBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_BUY_PRINT;
            }
            else if (item == BuyBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_BUY_EXPORT;
            }
            else
            {
                // Any item without a branch is allowed, so LIMIT_BUY_IMPORT is only listed by
                // DataBind and never checked here.
                return true;
            }
        }

    }
}
