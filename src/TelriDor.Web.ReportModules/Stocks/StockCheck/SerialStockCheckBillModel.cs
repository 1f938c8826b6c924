/*
 * Plain data holder with no logic of its own: serial strings, integer ids and quantities, a
 * decimal cost price and goods number, and produce and valid dates carried as strings.
 */
namespace TelriDor.Web.ReportModules.Stocks.StockCheck
{
    public class SerialStockCheckBillModel
    {
        public string Serial { get; set; }
        public string StockCheckSerial { get; set; }
        public int KID { get; set; }
        public int PID { get; set; }
        public decimal GoodsCostPrice { get; set; }
        public decimal GoodsNumber { get; set; }

        /// <summary>
        /// Kept as strings, so no date format or validity is checked here.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        public int SQty { get; set; }
        public int StockCheckID { get; set; }
        public int Qty { get; set; }
        public int newNO { get; set; }
        public int CargoID { get; set; }
        public int ItemID { get; set; }
        public int NQty { get; set; }
        public int SNqty { get; set; }


    }
}
