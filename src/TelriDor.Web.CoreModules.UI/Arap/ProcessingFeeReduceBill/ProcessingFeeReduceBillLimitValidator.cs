/*
 * Decides whether the current user may open the processing-fee reduction bill page and use each of
 * its actions. DataBind publishes the eight LIMIT_PAY_ADD_* settings under fixed LimitSetting_*
 * keys. Invoke maps the requested ProcessingFeeReduceBillPagePowerItem to one of those settings.
 * Opening-balance pages are the exception and are checked against a single search permission
 * instead.
 */
using System.ComponentModel.DataAnnotations;
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.UI.Arap.ProcessingFeeReduceBill
{
    /// <summary>
    /// 应付加工费减少单的权限验证类
    /// </summary>
    public class ProcessingFeeReduceBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public ProcessingFeeReduceBillLimitValidator()
            : base()
        {
        }

        /// <summary>
        /// Each fixed key carries the current value of the matching LimitSetting when DataBind is
        /// called.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList ret = new BinderLimitList();
            ret.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PAY_ADD_BILL);
            ret.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PAY_ADD_PASS);
            ret.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PAY_ADD_LOAD);
            ret.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PAY_ADD_PRINT);
            ret.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PAY_ADD_EXPORT);
            ret.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PAY_ADD_MODIFY);
            ret.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PAY_ADD_VIEW);
            ret.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PAY_ADD_DELETE);
            return ret;
        }


        public bool Invoke(ILimitData data)
        {
            // These page parameters decide both the opening-balance branch and the bill id used
            // for the SeePage check.
            ProcessingFeeReduceBillPageParams pm = data.PageParams as ProcessingFeeReduceBillPageParams;

            // When Ini is 1, every action, saving and approving included, depends only on
            // LIMIT_INI_BILL_SEARCH.
            if (pm.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            else
            {
                ProcessingFeeReduceBillPagePowerItem powerlimit = (ProcessingFeeReduceBillPagePowerItem)data.LimitEnum;
                if (powerlimit == ProcessingFeeReduceBillPagePowerItem.SeePage)
                {
                    // Viewing goes through the base class IsVisit with this bill type, the bill
                    // id, the "Bill_ARAPIndex" name and the add, load and view settings.
                    return this.IsVisit((int)TelriDor.Web.Models.BillType.PROCESSINGFEE_REDUCE_VCHTYPE, pm.BillNumberId, "Bill_ARAPIndex",
                        LimitSetting.LIMIT_PAY_ADD_BILL, LimitSetting.LIMIT_PAY_ADD_LOAD, LimitSetting.LIMIT_PAY_ADD_VIEW, true);
                }
                else if (powerlimit == ProcessingFeeReduceBillPagePowerItem.SaveDraft)
                {
                    // For SaveDraft the bill id decides which right applies. For example, id 57
                    // needs LIMIT_PAY_ADD_MODIFY, while 0, a bill not yet saved, needs
                    // LIMIT_PAY_ADD_BILL.
                    long billNumberId = this.getBillNumberID(data);
                    if (billNumberId > 0)
                        return LimitSetting.LIMIT_PAY_ADD_MODIFY;
                    else
                        return LimitSetting.LIMIT_PAY_ADD_BILL;
                }
                else if (powerlimit == ProcessingFeeReduceBillPagePowerItem.Modify)
                {
                    return LimitSetting.LIMIT_PAY_ADD_MODIFY;
                }
                else if (powerlimit == ProcessingFeeReduceBillPagePowerItem.Pass)
                {
                    return LimitSetting.LIMIT_PAY_ADD_PASS;
                }
                else if (powerlimit == ProcessingFeeReduceBillPagePowerItem.Load)
                {
                    return LimitSetting.LIMIT_PAY_ADD_LOAD;
                }
                else if (powerlimit == ProcessingFeeReduceBillPagePowerItem.Delete)
                {
                    return LimitSetting.LIMIT_PAY_ADD_DELETE;
                }
                else if (powerlimit == ProcessingFeeReduceBillPagePowerItem.Print)
                {
                    return LimitSetting.LIMIT_PAY_ADD_PRINT;
                }
                else if (powerlimit == ProcessingFeeReduceBillPagePowerItem.Export)
                {
                    return LimitSetting.LIMIT_PAY_ADD_EXPORT;
                }
            }

            // Any power item not handled above is allowed.
            return true;
        }
    }
}
