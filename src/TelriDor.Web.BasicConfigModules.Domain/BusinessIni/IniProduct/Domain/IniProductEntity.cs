/*
 * Request model for a product opening balance, passed with a unit conversion rate to
 * IIniProductDomainService.Save. IniProductEntity is the header for one PID and WID pair. It holds
 * quantity, cost and descriptive text, plus three child lists whose rows each repeat PID and WID.
 * The row types overlap: IniProductDetailEntity holds every field of IniProductFIFO_1DetailEntity
 * and adds item, goods number and date fields.
 */
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniProduct.Domain
{
    public class IniProductEntity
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
        public int Costing { get; set; }
        public int FIFOStyle { get; set; }

        public List<IniProductFIFO_1DetailEntity> FIFO_1_Detail { get; set; }

        public List<IniProductFIFO_Up_DetailEntity> FIFO_Up_Detail { get; set; }

        public List<IniProductDetailEntity> PublicEntity { get; set; }



    }



    public class IniProductFIFO_1DetailEntity
    {
        public int ID { get; set; }
        public decimal BaseQty { get; set; }
        public decimal Qty { get; set; }
        /// <summary>
        /// Starts at -1 instead of the decimal default of 0, so a row whose price was never
        /// assigned can be told apart from one priced at zero.
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
        public string hasSerial { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }


    }

    public class IniProductFIFO_Up_DetailEntity
    {
        public int ID { get; set; }
        public decimal Qty { get; set; }
        /// <summary>
        /// Same -1 starting value as the other detail rows.
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
    }

    public class IniProductDetailEntity
    {
        public int ID { get; set; }
        public int PID { get; set; }
        public int WID { get; set; }
        public int ItemID { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Produce and valid dates are kept as strings, so this model holds them as text and does
        /// not parse them.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; } = -1;
        public decimal CostTotal { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public decimal BaseQty { get; set; }
        public string hasSerial { get; set; }


    }
}
