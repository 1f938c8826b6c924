/*
 * Decides which sale shared-fee bill actions the current user may take. It is the validator named
 * by OutSharedFeeBill's AuthorityProvider attribute. DataBind hands the page the eight sale
 * shared-fee settings, while Invoke answers each power item a page or method asks about. It uses
 * the same InSharedFeeBillPagePowerItem enum as InSharedFeeBillLimitValidator, so the items line
 * up.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Expense.SharedFeeBill
{
    public class OutSharedFeeBillPageLimit : ValidatorIsVisit,
        ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        
        /// <summary>
        /// These keys are the same as in InSharedFeeBillLimitValidator; only the sale settings
        /// behind them differ.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {    
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SALE_SHAREFEE_BILL);
            result.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SALE_SHAREFEE_PASS);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SALE_SHAREFEE_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SALE_SHAREFEE_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SALE_SHAREFEE_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SALE_SHAREFEE_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SALE_SHAREFEE_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SALE_SHAREFEE_DELETE);
            return result;
        }

       /// <summary>
       /// SaveDraft checks BILL, which OutSharedFeeBill.Save requires, and Pass checks PASS for
       /// OutSharedFeeBill.Pass. Items not listed are allowed.
       /// </summary>
       public bool Invoke(ILimitData data)
        {

            switch((InSharedFeeBillPagePowerItem)data.LimitEnum)
            {
                case InSharedFeeBillPagePowerItem.SeePage:
                    var pageParams = ((SharedFeeBillPageParams)data.PageParams);
                    // Visibility comes from IsVisit, given the sale shared-fee bill type, the bill
                    // number id, the index page name and the BILL, LOAD and VIEW settings.
                    // PageParams must be a SharedFeeBillPageParams, or the cast throws.
                    return IsVisit((int)BillType.SALESHAREFEEBILL_VCHTYPE, pageParams.BillNumberId,
                        ("Bill_SharedFeeIndex"),LimitSetting.LIMIT_SALE_SHAREFEE_BILL, LimitSetting.LIMIT_SALE_SHAREFEE_LOAD,
                        LimitSetting.LIMIT_SALE_SHAREFEE_VIEW);
                case InSharedFeeBillPagePowerItem.SaveDraft:
                    return LimitSetting.LIMIT_SALE_SHAREFEE_BILL;
                case InSharedFeeBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SALE_SHAREFEE_MODIFY;
                case InSharedFeeBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SALE_SHAREFEE_PASS;
                case InSharedFeeBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SALE_SHAREFEE_LOAD;
                case InSharedFeeBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SALE_SHAREFEE_DELETE;
                case InSharedFeeBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SALE_SHAREFEE_PRINT;
                case InSharedFeeBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SALE_SHAREFEE_EXPORT;
                default:
                    return true;
            }
        }

        
    }
}
