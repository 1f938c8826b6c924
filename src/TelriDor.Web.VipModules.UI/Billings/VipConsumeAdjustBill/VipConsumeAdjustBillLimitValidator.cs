/*
 * Supplies the limit check for the consumption-adjustment page. DataBind exposes the
 * LIMIT_VIP_XFTZ_BILL setting to the page under the key LimitSetting_BILL, and Invoke decides
 * whether a requested power item is allowed by that setting.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.VipModules.UI.Billings.VipConsumeAdjustBill
{
    public class VipConsumeAdjustBillLimitValidator : ILimitValidator, ITransientDependency, IPageContextWithLimitSettings
    {
        public VipConsumeAdjustBillLimitValidator()
        {

        }

        public BinderLimitList DataBind(IPageController controller)
        {
            var ret = new BinderLimitList();

            // The page reads the setting under this key.
            ret.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_VIP_XFTZ_BILL);

            return ret;
        }

        public bool Invoke(ILimitData data)
        {
            // Only the power item whose value is 0 depends on the setting; any other item is
            // always allowed.
            if ((int)(VipConsumeAdjustBillPagePowerItem)data.LimitEnum == 0)
                return LimitSetting.LIMIT_VIP_XFTZ_BILL;

            return true;
        }
    }
}
