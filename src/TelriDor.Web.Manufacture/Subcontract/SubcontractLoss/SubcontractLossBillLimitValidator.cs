/*
 * Decides whether the current operator may perform each action on the subcontract loss bill page,
 * and publishes the same limit flags to the page. Invoke first lets an Ini value of 1 settle every
 * request with the initial-bill search limit. Otherwise it maps the requested power item to one
 * LimitSetting flag. Viewing is delegated to the inherited IsVisit, and saving a draft depends on
 * whether the bill already exists. DataBind returns eight flags under LimitSetting_ keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractLoss
{
    public class SubcontractLossBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {

        public bool Invoke(ILimitData data)
        {
            // data.PageParams must be a SubcontractLossBillPageParams, because the result of as is
            // used without a null check.
            SubcontractLossBillPageParams pageParams = data.PageParams as SubcontractLossBillPageParams;
            // With Ini equal to 1, every power item gets the same answer, before LimitEnum is even
            // read.
            if (pageParams.Ini == 1) return LimitSetting.LIMIT_INI_BILL_SEARCH;
            // For SaveDraft, a getBillNumberID above 0 requires the modify limit; 0 or less
            // requires the bill limit. For example, a new bill with id 0 checks
            // LIMIT_SUBCONTRACTLOSS_BILL. Any power item not matched by the chain below returns
            // true.
            SubcontractLossBillPagePowerItem powerItem = (SubcontractLossBillPagePowerItem)data.LimitEnum;
            // Viewing passes IsVisit this bill's type code, the bill number, the index name
            // Bill_SubcontractStockIndex, and the bill, load and view limits.
            if (powerItem == SubcontractLossBillPagePowerItem.SeePage)
                return IsVisit((int)BillType.SUBCONTRACT_LOSS_VCHTYPE, pageParams.BillNumberId, "Bill_SubcontractStockIndex",
                    LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL,
                    LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_LOAD,
                    LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_VIEW);
            else if (powerItem == SubcontractLossBillPagePowerItem.SaveDraft)
                return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_MODIFY : LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL;
            else if (powerItem == SubcontractLossBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_MODIFY;
            else if (powerItem == SubcontractLossBillPagePowerItem.Pass)
                return LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_PASS;
            else if (powerItem == SubcontractLossBillPagePowerItem.Load)
                return LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_LOAD;
            else if (powerItem == SubcontractLossBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_DELETE;
            else if (powerItem == SubcontractLossBillPagePowerItem.Print)
                return LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_PRINT;
            else if (powerItem == SubcontractLossBillPagePowerItem.Export)
                return LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_EXPORT;
            else return true;
        }
        /// <summary>
        /// Each flag is keyed by LimitSetting_ plus its action; for example,
        /// LIMIT_SUBCONTRACTLOSS_BILL_PASS goes under LimitSetting_PASS. These keys match the
        /// material-back validator's, so both pages see the same names.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList limitList = new BinderLimitList();
            limitList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL);
            limitList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_PASS);
            limitList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_LOAD);
            limitList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_PRINT);
            limitList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_EXPORT);
            limitList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_MODIFY);
            limitList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_VIEW);
            limitList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTLOSS_BILL_DELETE);
            return limitList;
        }
    }
}
