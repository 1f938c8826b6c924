/*
 * Decides, for each action on the QC reject bill page, whether the current operator holds the
 * matching limit setting, and also publishes those settings to the page. Invoke maps the requested
 * power item to one flag from LimitSetting. Page viewing is handed to the inherited IsVisit check,
 * which also takes the bill number into account. DataBind gives the client six named flags so it
 * can show or hide controls in line with the server-side checks.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCRejectBill
{
    public class BuyQCRejectBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BuyQCRejectBillLimitValidator()
        {
        }

        /// <summary>
        /// Returns true when the action in data.LimitEnum is allowed. The cast assumes LimitEnum
        /// holds a BuyQCRejectBillPagePowerItem. The SeePage branch reads param.BillNumberId, so
        /// PageParams must be a BuyQCRejectBillPageParams on that path; otherwise the as-cast
        /// leaves param null.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            var param = data.PageParams as BuyQCRejectBillPageParams;
            var powerEnum = (BuyQCRejectBillPagePowerItem)data.LimitEnum;
            if (powerEnum == BuyQCRejectBillPagePowerItem.SeePage)
            {
                return IsVisit((int)BillType.BUY_PQSENDBILL_VCHTYPE, param.BillNumberId, "Bill_BuyPQIndex", LimitSetting.LIMIT_BUY_PQSEND_BILL, false, LimitSetting.LIMIT_BUY_ORDER_VIEW, false);
            }
            else if (powerEnum == BuyQCRejectBillPagePowerItem.SaveDraft)
            {
                // A positive bill number means an existing bill is being saved again, which counts
                // as a modification. Zero or less means a new bill, which needs the create-bill
                // flag instead.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_BUY_PQSEND_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_BUY_PQSEND_BILL;
                }
            }
            else if (powerEnum == BuyQCRejectBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_BUY_PQSEND_MODIFY;
            }
            else if (powerEnum == BuyQCRejectBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_BUY_PQSEND_DELETE;
            }
            else if (powerEnum == BuyQCRejectBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_BUY_REJECTIONNOTICE_PRINT;
            }
            else if (powerEnum == BuyQCRejectBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_BUY_PQSEND_EXPORT;
            }
            else
            {
                // Power items not listed above are allowed without any check.
                return true;
            }
        }

        /// <summary>
        /// Each key is the name the page reads, and each value is the flag's state at the moment
        /// DataBind is called.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_BUY_PQSEND_BILL);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_BUY_REJECTIONNOTICE_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_BUY_PQSEND_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_BUY_PQSEND_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_BUY_PQSEND_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_BUY_PQSEND_DELETE);
            return list;
        }
    }
}
