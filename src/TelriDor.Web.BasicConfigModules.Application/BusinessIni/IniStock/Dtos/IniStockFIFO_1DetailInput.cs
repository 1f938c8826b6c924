/*
 * Holds one row of the first FIFO detail for an initial stock entry: PID and KID keys, base and
 * float quantities, cost, serial and remarks. IniStockInput carries these in FIFO_1_Detail, and
 * Save registers this type's map to IniStockFIFO_1DetailEntity before mapping the bill.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    [CreateMapTo(typeof(IniStockFIFO_1DetailEntity))]
    public class IniStockFIFO_1DetailInput
    {
        public int __rowIndex { get; set; }
        public int? ID { get; set; }
        public decimal? BaseQty { get; set; }
        public decimal? Qty { get; set; }
        public decimal? FloatQty { get; set; }
        public decimal? CostPrice { get; set; }
        public decimal? CostTotal { get; set; }
        public int? PID { get; set; }
        public int? KID { get; set; }
        public string hasSerial { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
