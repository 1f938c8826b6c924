/*
 * Read model returned by IIniProductDomainService.LoadBill for one PID and WID. It mirrors the
 * request shapes in IniProductEntity but drops Costing and FIFOStyle. It adds UsefulLifeDay on the
 * header, display names on rows, and a separate list of serial rows. None of its prices start at
 * -1, so an unset price here reads as 0.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain
{
    public class IniProductOutputEntity
    {
        public int PID { get; set; }
        public int WID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }

        public string  FullName { get; set; }
        public string UserCode { get; set; }
        public string ProducingArea { get; set; }

        public string PtypeUnits { get; set; }


        public int UsefulLifeDay { get; set; }



        /// <summary>
        /// The three row lists match the request model's lists by name and carry the same numeric
        /// fields, plus names for display.
        /// </summary>
        public List<IniProductFIFO_1DetailOutputEntity> FIFO_1_Detail { get; set; }

        public List<IniProductFIFO_Up_DetailOutputEntity> FIFO_Up_Detail { get; set; }

        public List<IniProductDetailOutputEntity> PublicEntity { get; set; }


        /// <summary>
        /// Serial rows stand apart from the detail lists; each points back through
        /// IniGoodsStockQTY_ID instead of carrying PID or WID.
        /// </summary>
        public List<SerialOutputEntity> SerialOutputEntity { get; set; }
    }


    public class IniProductFIFO_1DetailOutputEntity
    {
        public int ID { get; set; }
        public decimal BaseQty { get; set; }
        public decimal Qty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public int PID { get; set; }

        public string  FullName { get; set; }

        public int WID { get; set; }

        public string hasSerial { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        /// <summary>
        /// A second property beside hasSerial above; the names differ only in case, so C# keeps
        /// them as two separate values.
        /// </summary>
        public string HasSerial { get; set; }
    }

    public class IniProductFIFO_Up_DetailOutputEntity
    {
        public int ID { get; set; }
        public decimal Qty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
    }

    public class IniProductDetailOutputEntity
    {
        public int ID { get; set; }
        public int PID { get; set; }

        public string FullName { get; set; }
        public int WID { get; set; }
        public int ItemID { get; set; }

        /// <summary>
        /// ItemName appears only on the output row, next to the ItemID that both row shapes share.
        /// </summary>
        public string ItemName { get; set; }
        public string GoodsNumber { get; set; }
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

        public string HasSerial { get; set; }


    }
    public class SerialOutputEntity
    {
        public int IniGoodsStockQTY_ID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
