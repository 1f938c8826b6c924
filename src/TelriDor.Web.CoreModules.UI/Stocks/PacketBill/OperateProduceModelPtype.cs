/*
 * Holds one product row for a picker: its code and name plus separate base-unit and stock-unit
 * IDs, names and quantities. It contains only properties and no logic.
 */
namespace TelriDor.Web.CoreModules.UI.Stocks.PacketBill
{
    /// <summary>
    /// 组装拆卸放大镜PTYPE
    /// </summary>
    public class OperateProduceModelPtype
    {
        public int PID { get; set; }
        /// <summary>
        /// 存货编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 存货名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Base and stock unit data come as parallel ID and name pairs, so either unit can be shown
        /// for the same product.
        /// </summary>
        public int BaseUnitID { get; set; }
        public decimal StockMQty { get; set; }
        public decimal StockQty { get; set; }
        public string BaseUnitName { get; set; }
        public int StockUnitID { get; set; }
        public int UId { get; set; }
        public string StockUnitName { get; set; }
    }
}
