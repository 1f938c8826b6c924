/*
 * Grants or refuses actions on the credits-adjust bill page. DataBind hands the
 * LIMIT_VIP_JFCL_BILL right to the page under the showok key. Invoke checks that same right only
 * for SaveDraft.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsAdjustBill
{
    public class VipCreditsAdjustBillLimitValidator : ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public BinderLimitList DataBind(IPageController controller)
        {
            var limits = new BinderLimitList();
            limits.AddItems(KeyConst.showok, LimitSetting.LIMIT_VIP_JFCL_BILL);
            return limits;
        }

        /// <summary>
        /// 单据的权限检查（当数据为draft时，会检查“草稿单据可见”权限）
        /// </summary>
        /// <param name="data">权限数据</param>
        /// <returns>是否可见</returns>
        public bool Invoke(ILimitData data)
        {
            var limit = (VipCreditsAdjustBillPagePowerItem)data.LimitEnum;
            if (limit == VipCreditsAdjustBillPagePowerItem.SaveDraft)
            {
                return LimitSetting.LIMIT_VIP_JFCL_BILL;
            }

            // Every action other than SaveDraft is allowed without checking any right, including
            // values with no named enum member.
            return true;
        }
    }
}
