/*
 * Decides whether the current user may perform a given action on the subcontract overflow bill
 * page by mapping the requested power item to a LimitSetting flag. Invoke answers one check per
 * call. Initial-bill pages short-circuit to the search limit, viewing goes through the inherited
 * IsVisit, and saving a draft depends on whether the bill already has a number. DataBind
 * separately hands the page all eight limit flags under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using System.Web;
using TelriDor.Web.Models;

namespace  TelriDor.Web.Manufacture.Subcontract.SubcontractOverFlow
{
    public class SubcontractOverFlowBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {            
            // PageParams must be a SubcontractOverFlowBillPageParams; any other type makes the
            // as-cast yield null, and reading Ini then throws.
            var pageParams = data.PageParams as SubcontractOverFlowBillPageParams;
            // When Ini is 1, the search limit answers for every power item and the switch is never
            // reached.
            if (pageParams.Ini==1)
            {
                return  LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            switch ((SubcontractOverFlowBillPagePowerItem)data.LimitEnum)
            {
                case SubcontractOverFlowBillPagePowerItem.SeePage:
                    return base.IsVisit((int)BillType.SUBCONTRACT_OVERFLOW_VCHTYPE, pageParams.BillNumberId, "Bill_SubcontractStockIndex", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL, LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_LOAD, LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_VIEW, true);
                case SubcontractOverFlowBillPagePowerItem.SaveDraft:
                    // A bill number id above zero means an existing bill and needs the modify
                    // limit; zero or below needs the base bill limit.
                    if (base.getBillNumberID(data) > 0)
                    {
                        return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_MODIFY;
                    }
                    else
                    {
                        return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL;
                    }
                case SubcontractOverFlowBillPagePowerItem.Modify:
                    return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_MODIFY;
                case SubcontractOverFlowBillPagePowerItem.Pass:
                    return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_PASS;
                case SubcontractOverFlowBillPagePowerItem.Load:
                    return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_LOAD;                
                case SubcontractOverFlowBillPagePowerItem.Delete:
                    return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_DELETE;
                case SubcontractOverFlowBillPagePowerItem.Print:
                    return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_PRINT;
                case SubcontractOverFlowBillPagePowerItem.Export:
                    return LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_EXPORT;
                default:
                    // Any power item without a case here is allowed.
                    return true;
            }
        }
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList list = new BinderLimitList();
            // The VIEW flag bound below is otherwise read only inside the SeePage check in Invoke.
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTOVERFLOW_BILL_DELETE);
            return list;
        }
    }
}
