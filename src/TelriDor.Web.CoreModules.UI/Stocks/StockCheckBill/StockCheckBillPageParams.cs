using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;

namespace TelriDor.Web.CoreModules.UI.Stocks.StockCheckBill
{
    /// <summary>
    /// 库存盘点单页面参数类
    /// </summary>
    public class StockCheckBillPageParams : TelriDor.Web.Core.Pages.BillPageBaseParams
    {
        /// <summary>
        /// 标识正负库存盘点，0负库存盘点，1正库存盘点
        /// </summary>
        public bool IfPass { get; set; }
        /// <summary>
        /// 盘点的受控库存
        /// </summary>
        public int IfSerialCheck { get; set; }
        /// <summary>
        /// 盘点单类型
        /// </summary>
        public int type { get; set; }
    }
}
