/*
 * Decides which permission setting applies to each action on the self-made QC bill page and hands
 * the same settings to the page for display. Invoke maps the requested power item to a
 * LimitSetting flag, except SeePage, which goes to the inherited visit check. DataBind publishes
 * the six flags under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.SelfMade;
using TelriDor.Web.Manufacture.SelfMade.SelfMadeQCBill;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCBill
{
    public class SelfMadeQCBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as SelfMadeQCBillPageParams;
            var limit = (SelfMadeQCBillPagePowerItem)data.LimitEnum;
            if (limit == SelfMadeQCBillPagePowerItem.SeePage)
            {
                // The visit check gets the fixed bill type, the requested bill id and the index
                // page name, with LIMIT_SELFMADE_QC_BILL and LIMIT_SELFMADE_QC_VIEW as its
                // permission arguments.
                return this.IsVisit( BillType.SELFMADE_PQSENDBILL_VCHTYPE.ToInt(), pageParams.BillNumberId, "Bill_SELFMADEPQIndex",
                    LimitSetting.LIMIT_SELFMADE_QC_BILL, false, LimitSetting.LIMIT_SELFMADE_QC_VIEW, false);
            }
            else if (limit == SelfMadeQCBillPagePowerItem.SaveDraft)
            {
                
                // Saving an existing bill, one with a positive id, needs the modify right, while
                // saving a new bill needs the bill-entry right.
                if (this.getBillNumberID(data) > 0) return LimitSetting.LIMIT_SELFMADE_QC_MODIFY;
                return LimitSetting.LIMIT_SELFMADE_QC_BILL;
            }
            else if (limit == SelfMadeQCBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SELFMADE_QC_MODIFY;
            }
            else if (limit == SelfMadeQCBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADE_QC_DELETE;
            }
            else if (limit == SelfMadeQCBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADE_QC_PRINT;
            }
            else if (limit == SelfMadeQCBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADE_QC_EXPORT;
            }
            // Power items not listed above are always allowed.
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList bll = new BinderLimitList();
            // SelfMadeQCItemsBillLimitValidator binds the same six key names.
            bll.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADE_QC_BILL);
            bll.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADE_QC_PRINT);
            bll.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADE_QC_EXPORT);
            bll.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADE_QC_MODIFY);
            bll.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADE_QC_VIEW);
            bll.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADE_QC_DELETE);
            return bll;
        }

    }

}
