/*
 * Output shapes for the same workshop stock records. The header mirrors the input header but drops
 * Costing and FIFOStyle. It adds UsefulLifeDay and a separate list of serial rows, and the detail
 * types add name text such as FullName or ItemName. No cost price here has a -1 starting value, so
 * an unassigned price reads as 0. Every list starts null until filled.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain
{
    public class IniWorkShopOutputEntity
    {
        public int PID { get; set; }
        public int WID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string ProducingArea { get; set; }
        public string PtypeUnits { get; set; }
        public int UsefulLifeDay { get; set; }
        public List<IniWorkShopFIFO_1DetailOutputEntity> FIFO_1_Detail { get; set; }
        public List<IniWorkShopFIFO_Up_DetailOutputEntity> FIFO_Up_Detail { get; set; }
        public List<IniWorkShopDetailOutputEntity> PublicEntity { get; set; }
        /// <summary>
        /// The property shares its type's name; inside this class the bare name SerialOutputEntity
        /// refers to the list, not the type.
        /// </summary>
        public List<SerialOutputEntity> SerialOutputEntity { get; set; }
    }

    public class IniWorkShopFIFO_1DetailOutputEntity
    {
        public int ID { get; set; }
        public decimal BaseQty { get; set; }
        public decimal Qty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public int WID { get; set; }
        public string hasSerial { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        /// <summary>
        /// This is a separate property from hasSerial above because C# names are case-sensitive, so
        /// setting one leaves the other null.
        /// </summary>
        public string  HasSerial { get; set; }

    }

    public class IniWorkShopFIFO_Up_DetailOutputEntity
    {
        public int ID { get; set; }
        public decimal Qty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
    }

    public class IniWorkShopDetailOutputEntity
    {
        public int ID { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public int WID { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// The dates are held as strings, so their format is set by whoever fills them and is not
        /// checked here.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }

        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public decimal BaseQty { get; set; }
        /// <summary>
        /// Only the capitalized HasSerial exists here, whereas the input detail row uses hasSerial,
        /// so copying between the two needs an explicit mapping.
        /// </summary>
        public string HasSerial { get; set; }
    }

    public class SerialOutputEntity
    {
        /// <summary>
        /// This ID is the only link between a serial row and a stock record, because the class
        /// carries no PID or WID of its own.
        /// </summary>
        public int IniGoodsStockQTY_ID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
