using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.VipModules.UI.Billings.VipAddMoneyBatchBill
{
    /// <summary>
    /// 会员批量储值充值单页面参数
    /// </summary>
    public class VipAddMoneyBatchBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否旅游卡
        /// </summary>
        public bool IsTravel { get; set; }
    }
}
