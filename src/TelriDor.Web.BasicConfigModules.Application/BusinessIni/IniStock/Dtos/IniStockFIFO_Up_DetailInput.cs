/*
 * Holds a reduced FIFO detail row with an ID, quantities, cost and PID/KID keys, but no serial or
 * remark fields. IniStockInput carries these in FIFO_Up_Detail, and Save registers this type's map
 * to IniStockFIFO_Up_DetailEntity.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    [CreateMapTo(typeof(IniStockFIFO_Up_DetailEntity))]
    public class IniStockFIFO_Up_DetailInput
    {
        public int __rowIndex { get; set; }
        public int? ID { get; set; }
        public decimal? Qty { get; set; }
        public decimal? FloatQty { get; set; }
        public decimal? CostPrice { get; set; }
        public decimal? CostTotal { get; set; }
        public int? PID { get; set; }
        public int? KID { get; set; }
    }
}
