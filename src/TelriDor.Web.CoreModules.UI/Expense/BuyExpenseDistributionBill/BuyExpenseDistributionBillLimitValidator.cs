/*
 * Answers permission checks for the purchase expense distribution bill page and lists the
 * share-fee limit settings the page binds under fixed keys. DataBind returns the key-to-setting
 * list. Invoke handles one power item per call. Viewing the page goes through the inherited
 * IsVisit check, while each other listed action returns its own setting as the answer, and
 * unmatched items are allowed.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
namespace TelriDor.Web.CoreModules.UI.Expense.BuyExpenseDistributionBill
{
    public class BuyExpenseDistributionBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency,IPageContextWithLimitSettings
    {
        public BuyExpenseDistributionBillLimitValidator()
        {

        }
        /// <summary>
        /// Pairs each fixed key with the share-fee setting it reads; the controller argument is not
        /// used.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_SHAREFEE_BILL);
            result.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_BUY_SHAREFEE_PASS);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_BUY_SHAREFEE_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_SHAREFEE_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_SHAREFEE_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_SHAREFEE_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_SHAREFEE_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_SHAREFEE_DELETE);
          
            return result;
        }

        public bool Invoke(ILimitData data)
        {
            // The cast assumes LimitEnum holds a value of this page's power enum; a value from
            // another enum would be matched by its number alone.
            var itemEnum = (BuyExpenseDistributionBillPagePowerItem)data.LimitEnum;
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.SeePage)
            {
                // The as cast gives null for any other parameter type, and BillNumberId is read
                // from it next, so SeePage requests must carry this page's parameters.
                var pageParams = data.PageParams as BuyExpenseDistributionBillPageParams;
                // Passes the bill type number, the bill id, a page key and the bill, load and view
                // settings to the inherited IsVisit check.
                return IsVisit((int)BillType.BUYSHAREFEEBILL_VCHTYPE, pageParams.BillNumberId, "Bill_ShareFeeIndex",
                    LimitSetting.LIMIT_BUY_SHAREFEE_BILL, LimitSetting.LIMIT_BUY_SHAREFEE_LOAD,
                    LimitSetting.LIMIT_BUY_SHAREFEE_VIEW);
            }
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.SaveDraft)
            {
                // From here on, each action answers with its own setting directly as the bool
                // result.
                return LimitSetting.LIMIT_BUY_SHAREFEE_BILL;
            }
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_BUY_SHAREFEE_MODIFY;
            }
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_BUY_SHAREFEE_PASS;
            }
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_BUY_SHAREFEE_LOAD;
            }
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_BUY_SHAREFEE_DELETE;
            }
            
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_BUY_SHAREFEE_PRINT;
            }
            if (itemEnum == BuyExpenseDistributionBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_BUY_SHAREFEE_EXPORT;
            }

           

            // Import, and any number outside the enum, reaches this line and is allowed.
            return true;

        }
    }
}
