/*
 * Holds the credits-adjust page's query parameters on top of the shared bill parameters: a type
 * defaulting to 2, a sequence id and a view path.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsAdjustBill
{
    public class VipCreditsAdjustBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int NType { get; set; } = 2;
        /// <summary>
        /// 序列
        /// </summary>
        public int NId { get; set; }
        /// <summary>
        /// 查看路径
        /// </summary>
        public string View { get; set; }
    }
}
