/*
 * Declares the permission item that gates viewing the customer profile page.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    public enum CustomerProfilePagePowerItem
    {
        /// <summary>
        /// 查看客户画像
        /// </summary>
        [Power("客户画像查看", false)] SeePage = 0,

    }
}
