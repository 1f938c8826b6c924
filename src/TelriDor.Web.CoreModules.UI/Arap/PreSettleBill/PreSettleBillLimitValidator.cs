/*
 * Decides which pre-gather bill actions the current user may take. DataBind hands the page the
 * eight pre-gather limit flags under fixed keys, and Invoke answers each power check for the page
 * or for one of its web methods. Opening-balance pages use a single search limit for everything,
 * while normal pages map each power item to its own limit.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Arap.PreSettleBill
{
    public class PreSettleBillLimitValidator : ValidatorIsVisit, ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public PreSettleBillLimitValidator() { }

        /// <summary>
        /// 数据绑定
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList data = new BinderLimitList();
            data.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PREGATHER_BILL);
            data.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PREGATHER_PASS);
            data.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PREGATHER_LOAD);
            data.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PREGATHER_PRINT);
            data.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PREGATHER_EXPORT);
            data.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PREGATHER_MODIFY);
            data.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PREGATHER_VIEW);
            data.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PREGATHER_DELETE);
            return data;
        }


        /// <summary>
        /// 权限验证
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // Ini 1 short-circuits every check, whether for viewing the page or saving, to the
            // opening-balance search limit.
            PreSettleBillPageParams model = data.PageParams as PreSettleBillPageParams;
            if (model.Ini == 1)
            {
                return LimitSetting.LIMIT_INI_BILL_SEARCH;
            }
            PreSettleBillPagePowerItem item = (PreSettleBillPagePowerItem)data.LimitEnum;
            // Viewing the page goes through IsVisit, which receives the bill type, the bill id, a
            // page key, and the create, load and view limits.
            if (item == PreSettleBillPagePowerItem.SeePage) return IsVisit((int)BillType.PREGATHER_VCHTYPE, model.BillNumberId, "Bill_ARAPIndex", LimitSetting.LIMIT_PREGATHER_BILL, LimitSetting.LIMIT_PREGATHER_LOAD, LimitSetting.LIMIT_PREGATHER_VIEW, true);
            // Saving needs modify rights when the request carries an existing bill id above zero,
            // and create rights when the id is 0 or lower.
            if (item == PreSettleBillPagePowerItem.SaveDraft)
            {
                if (getBillNumberID(data) > 0)
                {
                    return LimitSetting.LIMIT_PREGATHER_MODIFY;
                }
                return LimitSetting.LIMIT_PREGATHER_BILL;
            }
            if (item == PreSettleBillPagePowerItem.Modify) return LimitSetting.LIMIT_PREGATHER_MODIFY;
            if (item == PreSettleBillPagePowerItem.Pass) return LimitSetting.LIMIT_PREGATHER_PASS;
            if (item == PreSettleBillPagePowerItem.Load) return LimitSetting.LIMIT_PREGATHER_LOAD;
            if (item == PreSettleBillPagePowerItem.Delete) return LimitSetting.LIMIT_PREGATHER_DELETE;
            if (item == PreSettleBillPagePowerItem.Print) return LimitSetting.LIMIT_PREGATHER_PRINT;
            if (item == PreSettleBillPagePowerItem.Export) return LimitSetting.LIMIT_PREGATHER_EXPORT;
            // Any power item without a mapping here is allowed.
            return true;


        }

    }
}
