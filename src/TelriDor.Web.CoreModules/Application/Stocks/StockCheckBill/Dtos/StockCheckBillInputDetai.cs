/*
 * Carries one detail row of a stock check bill input and is mapped onto
 * StockCheckBillDetailEntity. Most ids and quantities are nullable, so an omitted value arrives as
 * null rather than zero.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos
{
    [CreateMapTo(typeof(StockCheckBillDetailEntity))]
    public class StockCheckBillInputDetai
    {
        public int __RowIndex { get; set; }
        public long? BillNumberId { get; set; }
        public int? KID { get; set; }
        public int? PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public decimal? Qty { get;set; }
        public decimal? MQty { get; set; }
        /// <summary>
        /// FloatUID and FloatUnitRate are not nullable, so they are 0 when not sent.
        /// </summary>
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal? FloatQty { get; set; }
        public int? ID { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal? GoodsCostPrice { get; set; }
        public int? GoodsCostOrder { get; set; }
        public decimal? StockQty { get; set; }
        public int? RedWord { get; set; }
        public decimal? StockFloatQty { get; set; }
        public int? CargoID { get; set; }
        public int? ItemID { get; set; }
        public string itemtypeid { get; set; }
        public int? ShowOrder { get; set; }
        /// <summary>
        /// Unlike StockQty, Stockmqty is a plain decimal, so a missing value is 0 rather than null.
        /// </summary>
        public decimal Stockmqty { get; set; }
        public BillType BillType { get; set; }
        public string Serial { get; set; }
        public string stockcheckserial { get; set; }
        public int IfSerial { get; set; }
        public int? SerialLength { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public int? SID { get; set; }
        public string SFullName { get; set; }
        public string CargoFullName { get; set; }

    }
}
