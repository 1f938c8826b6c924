/*
 * Carries one row of stock figures (identifiers, names, four decimal quantities, a row index and a
 * direction flag) with no calculation of its own.
 */
namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    public class StockAlarmEntity
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal Qty { get; set; }
        public int RowIndex { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        /// <summary>
        /// Nothing here ties LimitQty, StockQty, AddUpQty and Qty together, since each is set
        /// independently.
        /// </summary>
        public decimal LimitQty { get; set; }
        public decimal StockQty { get; set; }
        public decimal AddUpQty { get; set; }
        /// <summary>
        /// 进出库标志 0进库 1出库
        /// </summary>
        public int InOrOut { get; set; }
    }
}
