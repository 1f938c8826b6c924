/*
 * Decides permissions for the fee-sharing bill page. Invoke checks the Ini flag first, then maps
 * the requested power item to a LimitSetting flag. SaveDraft depends on whether the bill already
 * exists, and any item not listed falls through to true. DataBind gives the page eight of these
 * flags under fixed keys.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeShareFee
{
    public class SelfMadeShareFeeBillLimitValidator : ValidatorIsVisit, ILimitValidator
    {
        public bool Invoke(ILimitData data)
        {
            SelfMadeShareFeeBillPageParams objPage = data.PageParams as SelfMadeShareFeeBillPageParams;
            // When the parameters are of this type and Ini is 1, LIMIT_INI_BILL_SEARCH alone
            // decides every item; if the cast fails, objPage is null and this check is skipped.
            if (objPage != null && objPage.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            var item = (SelfMadeShareFeeBillPagePowerItem)data.LimitEnum;

            switch (item)
            {
                case SelfMadeShareFeeBillPagePowerItem.SeePage:
                    // SeePage needs both the parameter object and IsVisit, which receives this
                    // bill type, the bill number, a view name and the create, load and view flags.
                    return objPage != null && IsVisit((int)Models.BillType.SELFMADE_SHAREFEEBILL_VCHTYPE, objPage.BillNumberId, "Bill_SelfMadeShareFeeIndex", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL, LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_LOAD, LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_VIEW, true);
                case SelfMadeShareFeeBillPagePowerItem.SaveDraft:
                    if (objPage != null)
                    {
                        // An existing bill (positive ID) needs the modify right to save a draft,
                        // and a new bill needs the create right; without parameters the draft is
                        // refused.
                        if (objPage.BillNumberId > 0)
                        {
                            return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_MODIFY;
                        }
                        else
                        {
                            return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL;
                        }
                    }
                    else
                    {
                        return false;
                    }
                // From here on, each item depends only on its own flag, even when objPage is null.
                case SelfMadeShareFeeBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_MODIFY;
                case SelfMadeShareFeeBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_PASS;
                case SelfMadeShareFeeBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_LOAD;
                case SelfMadeShareFeeBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_DELETE;
                case SelfMadeShareFeeBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_PRINT;
                case SelfMadeShareFeeBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_EXPORT;
            }

            //刷新时未捕获
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList result = new BinderLimitList();

            // Each key carries the current value of one fee-sharing setting, for binding to the
            // page.
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL);
            result.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_PASS);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADESHAREFEE_BILL_DELETE);

            return result;
        }
    }
}
