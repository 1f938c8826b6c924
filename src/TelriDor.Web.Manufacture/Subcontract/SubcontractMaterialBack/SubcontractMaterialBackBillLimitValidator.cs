/*
 * Decides whether the current operator may perform each action on the subcontract material-back
 * bill page, and exposes the same limit flags to the page. Invoke mirrors the loss-bill validator.
 * An Ini of 1 returns the initial-bill search limit outright; otherwise the power item selects one
 * LIMIT_SUBCONTRACTMATERIALBACK_ flag. Viewing goes through the inherited IsVisit, and draft
 * saving depends on whether a bill number already exists. DataBind publishes eight flags under the
 * same LimitSetting_ keys the loss page uses.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractMaterialBack
{
    public class SubcontractMaterialBackBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {

        public bool Invoke(ILimitData data)
        {
            // PageParams must be a SubcontractMaterialBackBillPageParams; as yields null for any
            // other type, and the next line dereferences it.
            SubcontractMaterialBackBillPageParams pageParams = data.PageParams as SubcontractMaterialBackBillPageParams;
            // Ini equal to 1 short-circuits all power items to LIMIT_INI_BILL_SEARCH.
            if (pageParams.Ini == 1) return LimitSetting.LIMIT_INI_BILL_SEARCH;
            // For SaveDraft, an existing bill (getBillNumberID greater than 0) needs the modify
            // limit and a new one needs the bill limit. For example, an id of 0 checks
            // LIMIT_SUBCONTRACTMATERIALBACK_BILL. Unmatched power items return true.
            SubcontractMaterialBackBillPagePowerItem powerItem = (SubcontractMaterialBackBillPagePowerItem)data.LimitEnum;
            // IsVisit receives this bill's type code, the bill number, the index name
            // Bill_SubcontractIndex, and the bill, load and view limits. These limit names have no
            // _BILL_ infix, unlike the loss page's.
            if (powerItem == SubcontractMaterialBackBillPagePowerItem.SeePage)
                return IsVisit((int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE, pageParams.BillNumberId, "Bill_SubcontractIndex",
                    LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_BILL,
                    LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_LOAD,
                    LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_VIEW);
            else if (powerItem == SubcontractMaterialBackBillPagePowerItem.SaveDraft)
                return getBillNumberID(data) > 0 ? LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_MODIFY : LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_BILL;
            else if (powerItem == SubcontractMaterialBackBillPagePowerItem.Modify)
                return LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_MODIFY;
            else if (powerItem == SubcontractMaterialBackBillPagePowerItem.Pass)
                return LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_PASS;
            else if (powerItem == SubcontractMaterialBackBillPagePowerItem.Load)
                return LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_LOAD;
            else if (powerItem == SubcontractMaterialBackBillPagePowerItem.Delete)
                return LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_DELETE;
            else if (powerItem == SubcontractMaterialBackBillPagePowerItem.Print)
                return LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_PRINT;
            else if (powerItem == SubcontractMaterialBackBillPagePowerItem.Export)
                return LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_EXPORT;
            else return true;
        }
        /// <summary>
        /// Builds a fresh list on each call, mapping each LimitSetting_ key to the matching
        /// material-back flag; for example, LimitSetting_VIEW carries
        /// LIMIT_SUBCONTRACTMATERIALBACK_VIEW.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList limitList = new BinderLimitList();
            limitList.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_BILL);
            limitList.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_PASS);
            limitList.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_LOAD);
            limitList.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_PRINT);
            limitList.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_EXPORT);
            limitList.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_MODIFY);
            limitList.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_VIEW);
            limitList.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SUBCONTRACTMATERIALBACK_DELETE);
            return limitList;
        }
    }
}
