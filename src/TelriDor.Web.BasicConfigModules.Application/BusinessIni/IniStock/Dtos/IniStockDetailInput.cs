/*
 * Carries one row of initial stock detail. Every numeric field is nullable and the produce and
 * valid dates are plain strings, so an empty cell binds as null rather than a default value.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    /// <summary>
    /// IniStockInput holds these rows in PublicEntity, and Save registers this type's attribute map
    /// to IniStockDetailEntity before mapping the whole bill.
    /// </summary>
    [CreateMapTo(typeof(IniStockDetailEntity))]
    public class IniStockDetailInput
    {
        public int __rowIndex { get; set; }
        public int? ID { get; set; }
        public int? PID { get; set; }
        public string FullName { get; set; }
        public int? KID { get; set; }
        public int? CargoID { get; set; }
        public string CargoFullName { get; set; }
        public int? ItemID { get; set; }
        public string ItemName { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal? Qty { get; set; }
        public decimal? FloatQty { get; set; }
        public decimal? CostPrice { get; set; }
        public decimal? CostTotal { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public decimal? BaseQty { get; set; }
        public string hasSerial { get; set; }
    }
}
