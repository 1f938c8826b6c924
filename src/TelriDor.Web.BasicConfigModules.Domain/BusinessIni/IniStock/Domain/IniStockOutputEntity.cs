using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain
{
    /// <summary>
    /// Display record for one product's opening stock, built for output. It carries names beside
    /// the IDs plus UsefulLifeDay, which the input record lacks. Unlike the input rows, CostPrice
    /// here defaults to 0, so a price that was never set cannot be told from a zero price.
    /// </summary>
    public class IniStockOutputEntity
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
        /// 保质期(天)
        /// </summary>
        public int UsefulLifeDay { get; set; }
        
        

        /// <summary>
        /// 一步法明细库存
        /// </summary>
        public List<IniStockFIFO_1DetailOutputEntity> FIFO_1_Detail { get; set; }

        /// <summary>
        /// 上步法明细库存
        /// </summary>
        public List<IniStockFIFO_Up_DetailOutputEntity> FIFO_Up_Detail { get; set; }

        /// <summary>
        /// 普通明细库存
        /// </summary>
        public List<IniStockDetailOutputEntity> PublicEntity { get; set; }

        /// <summary>
        ///  序列号个数
        /// </summary>
        public List<SerialOutputEntity> SerialOutputEntity { get; set; }
    }

    /// <summary>
    /// Output row for FIFO_1_Detail, adding the product's FullName to the input fields. CostPrice
    /// defaults to 0 here instead of -1, so the unset marker from the input row is lost unless it
    /// is copied over explicitly.
    /// </summary>
    public class IniStockFIFO_1DetailOutputEntity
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
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 库存成本额
        /// </summary>
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 货品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 货品名称
        /// </summary>
        public string FullName { get; set; }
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

        /// <summary>
        /// This class has both hasSerial and HasSerial. C# treats them as two separate properties,
        /// but a case-insensitive serializer or binder may see a clash between them. A mapping by
        /// name fills only the property whose spelling matches its source.
        /// </summary>
        public string HasSerial { get; set; }

    }

    /// <summary>
    /// Output row for FIFO_Up_Detail. Its fields match the input row one for one, except that
    /// CostPrice defaults to 0 instead of -1.
    /// </summary>
    public class IniStockFIFO_Up_DetailOutputEntity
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
        public decimal CostPrice { get; set; }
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
    /// Output row for the PublicEntity list. It adds display names for the product, the location
    /// and the storage area alongside their IDs. CostPrice defaults to 0, not the -1 used in the
    /// input row.
    /// </summary>
    public class IniStockDetailOutputEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 货品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 货品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 入库创建库存ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 库别ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 库别名称
        /// </summary>
        public string ItemName { get; set; }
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
        public decimal CostPrice { get; set; }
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
        /// Only this upper-case spelling exists here. The input row's hasSerial will not reach it
        /// through a mapping that matches exact names.
        /// </summary>
        public string HasSerial { get; set; }

    }

    /// <summary>
    /// One serial number with its two custom columns. IniGoodsStockQTY_ID links the serial to a
    /// stock row. The parent record keeps these rows in a flat list, so grouping them by stock row
    /// relies on that ID.
    /// </summary>
    public class SerialOutputEntity
    {
        /// <summary>
        /// 关联库存ID
        /// </summary>
        public int IniGoodsStockQTY_ID { get; set; }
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
}
