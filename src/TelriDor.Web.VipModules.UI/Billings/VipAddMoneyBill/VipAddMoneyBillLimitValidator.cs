/*
 * Decides the permissions for the member top-up bill page. DataBind exposes eight limit settings
 * to the page under fixed keys, and Invoke answers the check for one page action. Opening the page
 * goes through the inherited IsVisit with this bill type and the create, load and view settings.
 * Saving a draft needs modify permission for an existing bill and create permission for a new one.
 * The other actions each map to one setting, and unknown actions are allowed.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.VipModules.UI.Billings.VipAddMoneyBill
{
    /// <summary>
    /// 会员充值单限制对象
    /// </summary>
    public class VipAddMoneyBillLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        /// <summary>
        /// Each key is stored with the current value of its LimitSetting, so the page can show or
        /// hide functions on its own.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var result = new BinderLimitList();
            result.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_VIPCZ_BILL);
            result.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_VIPCZ_PASS);
            result.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_VIPCZ_LOAD);
            result.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_VIPCZ_PRINT);
            result.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_VIPCZ_EXPORT);
            result.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_VIPCZ_MODIFY);
            result.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_VIPCZ_VIEW);
            result.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_VIPCZ_DELETE);
            return result;
        }

        public bool Invoke(ILimitData data)
        {

            // The limit enum is cast to this page's power item, so only values of
            // VipAddMoneyBillPagePowerItem reach the checks below.
            var methodItem = (VipAddMoneyBillPagePowerItem)data.LimitEnum;
            if (methodItem == VipAddMoneyBillPagePowerItem.SeePage)
            {
                var parameter = data.PageParams as VipAddMoneyBillPageParams;
                // The true argument and the index page name go to the inherited visit check
                // together with the bill id from the page params.
                return IsVisit(
                    (int)BillType.QP_VIP_CZMONEY_VCHTYPE, parameter.BillNumberId,
                    "Bill_VIPChargeIndex",
                    LimitSetting.LIMIT_VIPCZ_BILL,
                    LimitSetting.LIMIT_VIPCZ_LOAD,
                    LimitSetting.LIMIT_VIPCZ_VIEW,
                    true
               );
            }
            //保存草稿
            else if (methodItem == VipAddMoneyBillPagePowerItem.SaveDraft)
            {
                //如果没有"单据ID"参数则认为是新开单据
                if (getBillNumberID(data) > 0)
                {
                    // A bill id above zero means an existing bill, so saving it counts as a
                    // modification.
                    return LimitSetting.LIMIT_VIPCZ_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_VIPCZ_BILL;
                }
            }
            //修改
            else if (methodItem == VipAddMoneyBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_VIPCZ_MODIFY;
            }
            else if (methodItem == VipAddMoneyBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_VIPCZ_PASS;
            }
            else if (methodItem == VipAddMoneyBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_VIPCZ_LOAD;
            }
            else if (methodItem == VipAddMoneyBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_VIPCZ_DELETE;
            }
            else if (methodItem == VipAddMoneyBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_VIPCZ_PRINT;
            }
            else if (methodItem == VipAddMoneyBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_VIPCZ_EXPORT;
            }
            // Actions with no branch above, such as a new power item, are allowed by default.
            return true;
        }
    }
}
