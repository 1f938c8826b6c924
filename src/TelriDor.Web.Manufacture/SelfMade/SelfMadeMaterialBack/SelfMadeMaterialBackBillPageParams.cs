using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeMaterialBack
{
    /// <summary>
    /// 生产退料单 页面参数
    /// </summary>
    public class SelfMadeMaterialBackBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否是自制资料生成
        /// </summary>
        public bool IsSelfMadeTaskGenBill { get; set; }
    }
}
