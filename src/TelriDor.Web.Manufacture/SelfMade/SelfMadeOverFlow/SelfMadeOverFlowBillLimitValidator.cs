/*
 * Decides, for each page action, whether the current user may act on a self-made overflow bill,
 * and hands the page the same permission flags for display. Invoke first checks the initial-bill
 * case, then maps the requested action to one LimitSetting flag. It uses the inherited IsVisit for
 * viewing the page and the bill number to tell a new draft from an edit. DataBind returns the
 * eight flags under fixed keys.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeOverFlow
{
    /// <summary>
    /// 各个页面的权限登记
    /// </summary>
    public class SelfMadeOverFlowBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // The page parameters are expected to be SelfMadeOverFlowBillPageParams, whose Ini and
            // BillNumberId come from its base class.
            var pageParams = data.PageParams as SelfMadeOverFlowBillPageParams;
            // When Ini is 1, every action gets LIMIT_INI_BILL_SEARCH, because this check runs
            // before the action is read.
            if (pageParams.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            var limitEnum = (SelfMadeOverFlowBillPagePowerItem)data.LimitEnum;
            if (limitEnum == SelfMadeOverFlowBillPagePowerItem.SeePage)
            {
                // Viewing the page goes through IsVisit with the overflow bill type, the bill
                // number, the index page name and the save, load and view flags.
                return IsVisit((int)BillType.SELFMADE_OVERFLOW_VCHTYPE, pageParams.BillNumberId, "Bill_SelfMadeStockIndex", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL, LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_LOAD, LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_VIEW);
            }
            else if (limitEnum == SelfMadeOverFlowBillPagePowerItem.SaveDraft)
            {
                // A bill number above zero means an existing bill, so saving a draft needs the
                // modify right; 0 or below needs the save right, e.g. 15 checks
                // LIMIT_SELFMADEOVERFLOW_BILL_MODIFY and 0 checks LIMIT_SELFMADEOVERFLOW_BILL.
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL;
                }
            }
            else if (limitEnum == SelfMadeOverFlowBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_MODIFY;
            }
            else if (limitEnum == SelfMadeOverFlowBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_PASS;
            }
            else if (limitEnum == SelfMadeOverFlowBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_LOAD;
            }
            else if (limitEnum == SelfMadeOverFlowBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_DELETE;
            }
            else if (limitEnum == SelfMadeOverFlowBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_PRINT;
            }
            else if (limitEnum == SelfMadeOverFlowBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_EXPORT;
            }
            // Any action not matched above is allowed.
            return true;
        }

        /// <summary>
        /// Builds a new list on each call with eight key and flag pairs, each key being
        /// LimitSetting_ plus the action name and each flag read at call time.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList limitlist = new BinderLimitList();

            limitlist.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL); //保存
            limitlist.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_PASS);//复核
            limitlist.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_LOAD);//查询
            limitlist.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_PRINT);//打印
            limitlist.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_EXPORT);//导出
            limitlist.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_MODIFY);//修改
            limitlist.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_VIEW);//查看
            limitlist.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_SELFMADEOVERFLOW_BILL_DELETE);//删除

            return limitlist;
        }
    }
}
