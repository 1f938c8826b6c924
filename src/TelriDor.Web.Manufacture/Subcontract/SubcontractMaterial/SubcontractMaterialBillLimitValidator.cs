/*
 * Decides whether the current user may perform an action on the subcontract material bill page.
 * Invoke reads the page parameters and the requested power item from the ILimitData and returns
 * the matching LimitSetting flag, or the result of the base class IsVisit check for SeePage.
 * DataBind hands the same flags to the page under fixed keys. The Ini check runs before the power
 * item is read, so it overrides every other rule.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractMaterial
{
    public class SubcontractMaterialBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
    
        public bool Invoke(ILimitData data)
        {
            // The cast yields null if PageParams is another type, and the next line reads it
            // straight away, so callers must pass SubcontractMaterialBillPageParams.
            SubcontractMaterialBillPageParams pageParams = data.PageParams as SubcontractMaterialBillPageParams;
         
            // When Ini is 1 the answer depends only on LIMIT_INI_BILL_SEARCH, whatever power item
            // was asked for.
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }

            SubcontractMaterialBillPagePowerItem pi = (SubcontractMaterialBillPagePowerItem)data.LimitEnum;
            switch (pi)
            {
                // Viewing the page is not a single flag: IsVisit gets the bill type, this bill's
                // id, the parent page name and three flags, and its result is returned as is.
                case SubcontractMaterialBillPagePowerItem.SeePage:
					BillType billtype = BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
					string webParentName = "Bill_SubcontractIndex";
			
                    return IsVisit((int)billtype, pageParams.BillNumberId, webParentName,
                        LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL,
                        LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_LOAD,
                        LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_VIEW,
                        true);
                case SubcontractMaterialBillPagePowerItem.SaveDraft:
                    // For example, saving a draft of bill 15 needs the modify right, while a new
                    // bill with id 0 needs only the base bill right.
                    if (getBillNumberID(data) > 0)
                    {
                        return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_MODIFY;
                    }
                    return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL;
                case SubcontractMaterialBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_MODIFY;
                case SubcontractMaterialBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_PASS;
                case SubcontractMaterialBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_LOAD;
                case SubcontractMaterialBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_DELETE;
                case SubcontractMaterialBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_PRINT;
                case SubcontractMaterialBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_EXPORT;
                // Any power item not listed above is allowed.
                default:
                    return true;
            }
        }

        // 绑定页面权限
        public BinderLimitList DataBind(IPageController controller)
        {
            // Exposes each of the eight subcontract material flags under a LimitSetting_ key for
            // page binding; the Ini search flag is not among them.
            BinderLimitList root = new BinderLimitList();
            root.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL);
            root.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_PASS);
            root.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_LOAD);
            root.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_PRINT);
            root.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_EXPORT);
            root.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_MODIFY);
            root.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_VIEW);
            root.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTMATERIAL_BILL_DELETE);
            return root;
        }
    }
}
