/*
 * Carries one initial-stock detail line to the client. It is mapped from
 * IniStockDetailOutputEntity and marked for lower-case keys, and IniStockOutput holds a list of
 * these as PublicEntity.
 */
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    /// <summary>
    /// 模块结果视图类
    /// </summary>
    [CreateMapFrom(typeof(IniStockDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniStockDetailOutput
    {
        public int ID { get; set; }
        /// <summary>
        /// PID and KID have the same names as the two keys LoadBill queries by.
        /// </summary>
        public int PID { get; set; }
        public string FullName { get; set; }
        public int KID { get; set; }
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Produce and valid dates are plain strings, so this type does no date parsing or
        /// formatting.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        /// <summary>
        /// Quantities and costs are non-nullable decimals, so a value never set stays 0.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public decimal BaseQty { get; set; }
        /// <summary>
        /// Spelled HasSerial, unlike the lower camel case hasSerial on the matching input.
        /// </summary>
        public string HasSerial { get; set; }
    }
}
