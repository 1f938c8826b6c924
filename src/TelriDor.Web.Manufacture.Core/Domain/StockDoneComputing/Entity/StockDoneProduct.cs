using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity
{
    /// <summary>
    /// Data row for one finished product in the stock-done computation. It is serialized and
    /// exchanged as a DTO with lower-case keys, so renaming a property changes the key the client
    /// sees.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockDoneProduct : IDto
    {
        /// <summary>
        /// 序号，行索引等
        /// </summary>
        public int RowIndex { get; set; }
        /// <summary>
        /// 是否选择
        /// </summary>
        public bool Selected { get; set; }
        /// <summary>
        /// 产成品物品编码
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 产成品全名
        /// </summary>
        public String ProductFullName { get; set; }
        /// <summary>
        /// 产成品货品编码
        /// </summary>
        public String ProductUserCode { get; set; }
        /// <summary>
        /// 产成品工艺表编码
        /// </summary>
        public int BomID { get; set; }
        /// <summary>
        /// 产成品工艺行
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 产成品计划数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 加计当前领料单产品计划数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 产成品财务已发数量
        /// </summary>
        public decimal AccountQty { get; set; }
        /// <summary>
        /// 产成品生产已发数量
        /// </summary>
        public decimal WorkShopQty { get; set; }
        /// <summary>
        /// 产成品委外已发数量
        /// </summary>
        public decimal SubcontractQty { get; set; }
        /// <summary>
        /// 产成品已完工数量
        /// </summary>
        public decimal DoneQty { get; set; }
        /// <summary>
        /// 产成品物品名全称
        /// </summary>
        public String IFullName { get; set; }
        /// <summary>
        /// 产成品单位编码
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// Display name for the unit in UID. Nothing in this class keeps the two in step.
        /// </summary>
        public String UnitName { get; set; }
        /// <summary>
        /// 产成品物品类型ID
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// Version label of the process table in BomID, kept as text.
        /// </summary>
        public String BomVersion { get; set; }
        /// <summary>
        /// 产成品工艺类型
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 产成品工艺折算系数
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// Decimal value with no unit stated here. It sits beside PQType and PQRatio, but no
        /// formula in this class ties them together.
        /// </summary>
        public decimal TaskTime { get; set; }
        /// <summary>
        /// 产品表中当前产品已完成明细中财务数量
        /// </summary>
        public decimal BillAccountQty { get; set; }
        /// <summary>
        /// 产品入库仓号
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 产品入库仓号全名
        /// </summary>
        public String WFullName { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public int Deleted { get; set; }
        /// <summary>
        /// 产成品浮动单位编码
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 产成品浮动单位名称
        /// </summary>
        public String FloatUnit { get; set; }
        /// <summary>
        /// 产成品浮动单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 产品生产入库部门id
        /// </summary>
        public int WorkShopEID { get; set; }
        /// <summary>
        /// 产品生产入库部门名称
        /// </summary>
        public string WorkShopEFullName { get; set; }
        /// <summary>
        /// 产品入库仓储id
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 产品入库仓储名称、
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 仓位ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 仓位全名
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public string MUnit { get; set; }
    }
}
