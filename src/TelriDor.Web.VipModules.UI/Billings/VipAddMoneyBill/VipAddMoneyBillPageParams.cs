using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Models;

namespace TelriDor.Web.VipModules.UI.Billings.VipAddMoneyBill
{
    /// <summary>
    /// 会员充值单页面参数
    /// </summary>
    public class VipAddMoneyBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 会员号卡号
        /// </summary>
        public string BillVipName { get; set; }
    }
}
