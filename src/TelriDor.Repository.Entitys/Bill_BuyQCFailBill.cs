/*
 * Maps rows of Bill_BuyQCFailBill, each recording one way of handling a failed quality-check
 * quantity; per the table description, one inspected goods detail can own several rows, linked
 * through Billid and BillNumberId, with ID as the database-assigned identity key. FailType picks
 * the handling (0 reject, 1 concession acceptance), and BillState records which downstream bill
 * took it up: empty, buy or reject. The Qty summary states a rule this class does not apply: under
 * concession acceptance, Qty 10 against 6 already handled leads to a new purchase receipt, while
 * Qty 10 against 10 handled switches the handling to reject.
 */
using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 采购质检不合格处理方案明细表
    /// 一张质检商品明细可能对应多条不合格的处理方案
    /// </summary>
    [Serializable]
    [TableMapper("Bill_BuyQCFailBill", "采购质检不合格处理方案明细表 一张质检商品明细可能对应多条不合格的处理方案")]
    public class Bill_BuyQCFailBill
    {
        /// <summary>
        /// 采购质检不合格处理方案明细表
        /// 一张质检商品明细可能对应多条不合格的处理方案
        /// </summary>
        public Bill_BuyQCFailBill()
        { }

        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "长整型", ColumnDescription = "单据编号")]
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }

        /// <summary>
        /// 质检明细ID
        /// </summary>
        [ColumnMapper(ColumnName = "Billid", ColumnDataType = "BIGINT", ColumnDescription = "质检明细ID")]
        public int Billid { get; set; }

        /// <summary>
        /// 自增ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "自增ID")]
        public int ID { get; set; }

        /// <summary>
        /// 处理数量 = 不合格数量 【当为让步接收时：如果大于已处理数量，则接入新采购入库单，如果等于已处理数量，处理方式改成拒收】
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 浮动换算单位
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT", ColumnDescription = "浮动换算单位")]
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "浮动数量")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 数量基本单位浮动换算率
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "数量基本单位浮动换算率")]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 当为浮动单位时，显示%，否则不显示% ‘’：直接显示基本数量:x份 ’%‘：显示自定义比例单位 =“已核批本单位数量/换算率”
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 处理方式：0=拒收,1=让步接收
        /// </summary>
        [ColumnMapper(ColumnName = "FailType", ColumnDataType = "INT", ColumnDescription = "处理方式 0=拒收，1=让步接收")]
        public int FailType { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        [ColumnMapper(ColumnName = "Discount", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "折扣")]
        public decimal Discount { get; set; }

        /// <summary>
        /// 不合格原因
        /// </summary>
        [ColumnMapper(ColumnName = "FailResult", ColumnDataType = "NVARCHAR(2000)", ColumnDescription = "不合格原因")]
        public string FailResult { get; set; }

        /// <summary>
        /// 转单情况：空=未转单，buy=采购,reject=拒收
        /// </summary>
        [ColumnMapper(ColumnName = "BillState", ColumnDataType = "NVARCHAR(50)", ColumnDescription = "转单情况；空=未转单，buy=采购,reject=拒收 空=未转单，buy=采购,reject=拒收")]
        public string BillState { get; set; }

        /// <summary>
        /// Remarks carries a ColumnDescription but no XML summary, and text beyond the declared
        /// NVARCHAR(600) does not fit the column. The Refer and Reach fields below split what
        /// purchase receipts have taken from this row into draft (Refer) and posted (Reach)
        /// amounts, each with a floating-unit twin. All four are independent decimals starting at
        /// 0, so the class never keeps ReferQty plus ReachQty within Qty, nor moves a value from
        /// Refer to Reach on posting. IsBillRefer is also a stored flag, not derived from those
        /// quantities, so it can disagree with them unless callers update both together.
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "备注")]
        public string Remarks { get; set; }

        /// <summary>
        /// 采购入库引用的草稿数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的草稿数量")]
        public decimal ReferQty { get; set; }

        /// <summary>
        /// 采购入库引用的过账数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的过账数量")]
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 采购入库引用的草稿浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的草稿浮动数量")]
        public decimal ReferFloatQty { get; set; }

        /// <summary>
        /// 采购入库引用的过账浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的过账浮动数量")]
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }

        /// <summary>
        /// 关联ID 
        /// </summary>
        [ColumnMapper(ColumnName = "RelativeRowID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "关联ID")]
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 是否被下游单据引用（拒收和让步接收），采购入库单、采购拒收单
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用（拒收和让步接收），采购入库单、采购拒收单")]
        public bool IsBillRefer { get; set; }
    }
}
