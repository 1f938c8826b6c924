using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain
{
    /// <summary>
    /// Input record for one product's opening stock. The three detail lists share row fields but
    /// differ in shape, so a caller picks a list to match the product's costing setup. Costing and
    /// FIFOStyle are carried as plain ints here, and nothing in this class ties either one to a
    /// particular list.
    /// </summary>
    public class IniStockEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        ///  ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 未清数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 库存成本
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 库存成本额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 产品全名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 产品代号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string PtypeUnits { get; set; }
        /// <summary>
        /// 成本核算方式
        /// </summary>
        public int Costing { get; set; }
        /// <summary>
        /// FIFO算法
        /// </summary>
        public int FIFOStyle { get; set; }

        /// <summary>
        /// 一步法明细库存
        /// </summary>
        public List<IniStockFIFO_1DetailEntity> FIFO_1_Detail { get; set; }

        /// <summary>
        /// 上步法明细库存
        /// </summary>
        public List<IniStockFIFO_Up_DetailEntity> FIFO_Up_Detail { get; set; }    
        
        /// <summary>
        /// 普通明细库存
        /// </summary>
        public List<IniStockDetailEntity> PublicEntity { get; set; }

    }

    /// <summary>
    /// Detail row for the FIFO_1_Detail list. CostPrice starts at -1 rather than 0, so a row whose
    /// price was never set can be told apart from one priced at zero. Code that reads this row
    /// should test for -1 before treating the value as a real cost.
    /// </summary>
    public class IniStockFIFO_1DetailEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 副本数量
        /// </summary>
        public decimal BaseQty { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 未清数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 库存成本
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        /// <summary>
        /// 库存成本额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 货品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 入库创建库存ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 是否序列号
        /// </summary>
        public string hasSerial { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 自定义列信息1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 自定义列信息2
        /// </summary>
        public string Remarks2 { get; set; }
    }

    /// <summary>
    /// Detail row for the FIFO_Up_Detail list. It holds only quantity and cost, with no serial,
    /// batch or location fields. CostPrice again starts at -1 so that an unset price stays distinct
    /// from a zero price.
    /// </summary>
    public class IniStockFIFO_Up_DetailEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 未清数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 库存成本
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        /// <summary>
        /// 库存成本额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 货品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 入库创建库存ID
        /// </summary>
        public int KID { get; set; }
    }

    /// <summary>
    /// General detail row for the PublicEntity list. Each row pairs a location (CargoID, ItemID)
    /// with a batch number and dates. ProduceDate and ValidDate are strings, so no date format is
    /// checked when the record is built. CostPrice starts at -1 to mark a price that was never set.
    /// </summary>
    public class IniStockDetailEntity
    {
        /// <summary>
        /// This ID has no summary, unlike the same field in the other detail rows.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 货品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 入库创建库存ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 库别ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 未清数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 库存成本
        /// </summary>
        public decimal CostPrice { get; set; } = -1;
        /// <summary>
        /// 库存成本额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 自定义列信息1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 自定义列信息2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 副本数量
        /// </summary>
        public decimal BaseQty { get; set; }

        /// <summary>
        /// Lower-case name kept as it stands. The matching output row uses HasSerial, so a mapping
        /// that relies on exact names will not copy this value across.
        /// </summary>
        public string hasSerial { get; set; }
    }
}
