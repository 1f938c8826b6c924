/*
 * Decides permissions for the subcontract fee bill page. `Invoke` maps each requested power item
 * to one permission flag, and `DataBind` hands the main flags to the page by key. An initial-bill
 * request overrides every item and uses only the initial bill search permission.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Subcontract.SubcontractFee;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractFee
{
    public class SubcontractFeeBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // Requires `PageParams` to be a `SubcontractFeeBillPageParams`. With any other type,
            // the `as` cast yields null and reading `Ini` throws.
            SubcontractFeeBillPageParams mPageParams = data.PageParams as SubcontractFeeBillPageParams;

            // When `Ini` is 1, this returns before the switch, so every power item, including
            // Delete and Print, is decided by the initial bill search flag alone.
            if (mPageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            switch ((SubcontractFeeBillPagePowerItem)data.LimitEnum)
            {
                case SubcontractFeeBillPagePowerItem.SeePage:
                    // Viewing the page depends on the base `IsVisit` check, which receives the fee
                    // bill type, the page's bill id, and the base, load and view flags.
                    return IsVisit((int)BillType.SUBCONTRACT_FEEBILL_VCHTYPE, mPageParams.BillNumberId, "Bill_Subcontract_ProcessingFeeBill", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL, LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_LOAD, LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_VIEW, true);
                case SubcontractFeeBillPagePowerItem.SaveDraft:
                    // Saving a draft of an existing bill (id greater than 0) needs modify rights,
                    // while saving a new bill (id 0) needs only the base bill flag.
                    return this.getBillNumberID(data) > 0 ? LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_MODIFY : LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL;
                case SubcontractFeeBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_MODIFY;
                case SubcontractFeeBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_PASS;
                case SubcontractFeeBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_LOAD;
                case SubcontractFeeBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_DELETE;
                case SubcontractFeeBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_PRINT;
                case SubcontractFeeBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_EXPORT;
                case SubcontractFeeBillPagePowerItem.Import:
                    // Importing creates bills, so it needs the base bill flag.
                    return LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL;
                // Any power item not listed above is allowed.
                default:
                    return true;
            }
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            // Eight flags are exposed under "LimitSetting_" keys. There is none for import or
            // initial-bill search, so the page cannot read those from this list.
            BinderLimitList list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_DELETE);


            return list;
        }
    }
}
