/*
 * Page parameters and permission checks for the subcontract quality-check bill page. Invoke
 * receives an ILimitData and casts its page params and limit enum to this page's types. It then
 * maps each page action to one LIMIT_SUBCONTRACT_QC_* setting, and viewing the page is handed to
 * the inherited IsVisit. DataBind gives the page the same six settings under fixed LimitSetting_*
 * keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using System.Collections.Generic;
using TelriDor.Web.Models;
using CheckConfig = TelriDor.Web.Config.LimitSetting;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCBill
{
    /// <summary>
    /// Extends the shared bill page parameters with data about the bill a QC bill is generated
    /// from; the validator below reads only BillNumberId, which is inherited.
    /// </summary>
    public class SubcontractQCBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否由委外单据下推生成质检单
        /// </summary>
        public bool IsPQSendGenBill { get; set; }
        public long FromBillnumberId { get; set; }
        public List<int> FromIds { get; set; }
    }

    public class SubcontractQCBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public bool Invoke(ILimitData data)
        {
            // The as-cast yields null for any other params type, and the SeePage branch then
            // dereferences it, so the page must supply SubcontractQCBillPageParams.
            SubcontractQCBillPageParams param = data.PageParams as SubcontractQCBillPageParams;
            SubcontractQCBillPagePowerItem limitEnum = (SubcontractQCBillPagePowerItem)data.LimitEnum;
            if (limitEnum == SubcontractQCBillPagePowerItem.SeePage)
            {
                return IsVisit((int)BillType.SUBCONTRACT_QCBILL_VCHTYPE, param.BillNumberId, "Bill_SubcontractPQIndex", CheckConfig.LIMIT_SUBCONTRACT_QC_BILL, false, CheckConfig.LIMIT_SUBCONTRACT_QC_VIEW, false);
            }

            if (limitEnum == SubcontractQCBillPagePowerItem.SaveDraft)
            {
                // A positive id from getBillNumberID sends the save to the modify setting, and 0
                // or a negative id sends it to the bill setting; for example, id 57 checks MODIFY.
                if (getBillNumberID(data) > 0)
                {
                    return CheckConfig.LIMIT_SUBCONTRACT_QC_MODIFY;
                }
                return CheckConfig.LIMIT_SUBCONTRACT_QC_BILL;
            }

            if (limitEnum == SubcontractQCBillPagePowerItem.Modify)
            {
                return CheckConfig.LIMIT_SUBCONTRACT_QC_MODIFY;
            }

            if (limitEnum == SubcontractQCBillPagePowerItem.Delete)
            {
                return CheckConfig.LIMIT_SUBCONTRACT_QC_DELETE;
            }

            if (limitEnum == SubcontractQCBillPagePowerItem.Print)
            {
                return CheckConfig.LIMIT_SUBCONTRACT_QC_PRINT;
            }

            if (limitEnum == SubcontractQCBillPagePowerItem.Export)
            {
                return CheckConfig.LIMIT_SUBCONTRACT_QC_EXPORT;
            }

            // Any other power item is allowed without a check.
            return true;
        }

        /// <summary>
        /// Each key is paired with the setting Invoke uses for that action, so a change to one
        /// mapping belongs in both places.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList blist = new BinderLimitList();
            blist.AddItems("LimitSetting_BILL", CheckConfig.LIMIT_SUBCONTRACT_QC_BILL);
            blist.AddItems("LimitSetting_PRINT", CheckConfig.LIMIT_SUBCONTRACT_QC_PRINT);
            blist.AddItems("LimitSetting_EXPORT", CheckConfig.LIMIT_SUBCONTRACT_QC_EXPORT);
            blist.AddItems("LimitSetting_MODIFY", CheckConfig.LIMIT_SUBCONTRACT_QC_MODIFY);
            blist.AddItems("LimitSetting_VIEW", CheckConfig.LIMIT_SUBCONTRACT_QC_VIEW);
            blist.AddItems("LimitSetting_DELETE", CheckConfig.LIMIT_SUBCONTRACT_QC_DELETE);

            return blist;
        }
    }
}
