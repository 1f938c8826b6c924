/*
 * Decides whether the current user may perform each action on the subcontract fee-sharing bill
 * page, and lists the related limit flags for the page. Invoke first lets the initial-bill flag
 * override everything. It then maps the requested power item to one LimitSetting flag, using the
 * inherited IsVisit check only for viewing the page. DataBind publishes eight flags under fixed
 * keys for page script.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractShareFee
{
    /// <summary>
    ///委外费用分摊单权限验证器
    ///</summary>
    public class SubcontractShareFeeBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // The cast gives null when PageParams is some other type; the null test keeps the Ini
            // check from throwing, and SeePage then returns false.
            var param = data.PageParams as SubcontractShareFeeBillPageParams;
            // With Ini equal to 1, only the initial-bill search limit counts, whatever item was
            // asked for.
            if (param != null && param.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            switch ((SubcontractShareFeeBillPagePowerItem)data.LimitEnum)
            {
                case SubcontractShareFeeBillPagePowerItem.SeePage:
                    return param != null && IsVisit((int)BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE, param.BillNumberId, "Bill_SubcontractShareFeeIndex",
                        LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL,
                        LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_LOAD, LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_VIEW, true);
                case SubcontractShareFeeBillPagePowerItem.SaveDraft:
                    // Saving a draft of an existing bill (id above 0) needs the modify limit; a
                    // new bill needs the basic bill limit. Example: id 0 checks
                    // LIMIT_SUBCONTRACTSHAREFEE_BILL.
                    if (getBillNumberID(data) > 0)
                    {
                        return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_MODIFY;
                    }
                    return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL;
                case SubcontractShareFeeBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_MODIFY;
                case SubcontractShareFeeBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_PASS;
                case SubcontractShareFeeBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_LOAD;
                case SubcontractShareFeeBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_DELETE;
                case SubcontractShareFeeBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_PRINT;
                case SubcontractShareFeeBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_EXPORT;
                // Items with no case here are allowed.
                default:
                    return true;
            }
        }
        public BinderLimitList DataBind(IPageController controller)
        {
            // Each flag is added under a fixed key for the page to read.
            var list = new TelriDor.Web.Core.Pages.BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SALE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTSHAREFEE_BILL_DELETE);
            return list;
        }
    }
}
