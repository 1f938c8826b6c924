/*
 * Carries one FIFO_1 line to the client. It is mapped from IniStockFIFO_1DetailOutputEntity with
 * lower-case keys, and IniStockOutput lists these under FIFO_1_Detail.
 */
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    /// <summary>
    /// 模块结果视图类
    /// </summary>
    [CreateMapFrom(typeof(IniStockFIFO_1DetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniStockFIFO_1DetailOutput
    {
        public int ID { get; set; }
        /// <summary>
        /// BaseQty sits beside Qty and FloatQty, and all three are non-nullable decimals that stay
        /// 0 when not set.
        /// </summary>
        public decimal BaseQty { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        /// <summary>
        /// PID and KID have the same names as the header keys that LoadBill queries by.
        /// </summary>
        public int PID { get; set; }
        public string FullName { get; set; }
        public int KID { get; set; }
        /// <summary>
        /// Both hasSerial and HasSerial are declared; with lower-case keys both serialise to the
        /// same key name.
        /// </summary>
        public string hasSerial { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string HasSerial { get; set; }
    }
}
