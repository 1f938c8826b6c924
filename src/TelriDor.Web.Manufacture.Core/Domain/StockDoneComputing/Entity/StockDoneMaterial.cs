using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity
{
    /// <summary>
    /// Data row for one required material under a finished product. ProductPID, ProductBomID and
    /// ProductItemID tie it to its StockDoneProduct row. ID is a long and, per its comment, keeps
    /// each detail process line unique. It is serialized with lower-case keys like
    /// StockDoneProduct.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StockDoneMaterial : IDto
    {
        /// <summary>
        /// 序号，长度
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 明细行ID,保证明细工艺唯一
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 所属产成品PID
        /// </summary>
        public int ProductPID { get; set; }
        /// <summary>
        /// 需求物料物品编码
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 产成品中产品工艺编码
        /// </summary>
        public int ProductBomID { get; set; }
        /// <summary>
        /// 产成品中产品工艺行号
        /// </summary>
        public int ProductItemID { get; set; }
        /// <summary>
        /// 所属物料的工艺表编码
        /// </summary>
        public int BomID { get; set; }
        /// <summary>
        /// 材料工艺行
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 产成品计划数量(加计当前领料单财务，工艺)
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 材料计划数量(加计当前领料单财务，工艺)
        /// </summary>
        public decimal IniTotalQty { get; set; }
        /// <summary>
        /// 所属产成品财务已发数量
        /// </summary>
        public decimal AccountQty { get; set; }
        /// <summary>
        /// 所属产成品生产已发数量
        /// </summary>
        public decimal WorkShopQty { get; set; }
        /// <summary>
        /// 所属产成品委外已发数量
        /// </summary>
        public decimal SubcontractQty { get; set; }
        /// <summary>
        /// 材料需求数量
        /// </summary>
        public decimal RequiredQty { get; set; }
        /// <summary>
        /// 所属产成品计划数量
        /// </summary>
        public decimal ProductQty { get; set; }
        /// <summary>
        /// 材料已发数量
        /// </summary>
        public decimal DoneQty { get; set; }
        /// <summary>
        /// 所属产成品已完工数量
        /// </summary>
        public decimal ProductDoneQty { get; set; }
        /// <summary>
        /// 所属产成品用量
        /// </summary>
        public decimal UsedQty { get; set; }
        /// <summary>
        /// 剩余需求数量
        /// </summary>
        public decimal RemainedQty { get; set; }
        /// <summary>
        /// 阶层
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 所属产成品工艺版本
        /// </summary>
        public string ProductBomVersion { get; set; }
        /// <summary>
        /// 产品BOM中材料用量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 损耗率
        /// </summary>
        public decimal LossRate { get; set; }
        /// <summary>
        /// 备注，说明
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 物料中文全名
        /// </summary>
        public string MaterialFullName { get; set; }
        /// <summary>
        /// 物料货号
        /// </summary>
        public string MaterialUserCode { get; set; }
        /// <summary>
        /// 物品名全称
        /// </summary>
        public string IFullName { get; set; }
        /// <summary>
        /// 物料中文单位全称
        /// </summary>
        public string MaterialUnitFullName { get; set; }
        /// <summary>
        /// 物品类型
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 材料单位编码
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 材料所属产品中文全名
        /// </summary>
        public string ProductFullName { get; set; }
        /// <summary>
        /// 材料所属产品物料货号
        /// </summary>
        public string ProductUserCode { get; set; }
        /// <summary>
        /// 相同产品相同明细行合计发料数量
        /// </summary>
        public decimal SumUpDoneQty { get; set; }
        /// <summary>
        /// 相同产品相同明细行最小需求数量
        /// </summary>
        public decimal SumUpRequiredQty { get; set; }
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
