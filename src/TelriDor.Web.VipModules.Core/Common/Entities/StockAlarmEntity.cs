/*
 * Holds stock-alarm figures for one item as plain settable properties with no checks, so any
 * quantity, including zero or negative, is kept as given.
 */
namespace TelriDor.Web.VipModules.Core.Common.Entities
{
    /// <summary>
    /// 库存预警实体
    /// </summary>
    public class StockAlarmEntity
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal Qty { get; set; }
        public int RowIndex { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public decimal LimitQty { get; set; }
        public decimal StockQty { get; set; }
        public decimal AddUpQty { get; set; }
        /// <summary>
        /// Nothing restricts this to 1 or 2; other values are stored unchanged.
        /// </summary>
        public int InOrOut { get; set; }//1:入库 2:出库
    }
}
