/*
 * Maps one row of the Bill_BuyQCBill table, a purchase quality-inspection detail line, through a
 * TableMapper on the class and a ColumnMapper on each property that gives the column name, SQL
 * type and usually a description. The class has no logic. It carries the quantities inspected,
 * qualified and failed, each with a matching float-unit quantity. It also carries links back to
 * the inspection-request row and the purchase order, and counters of how much downstream inbound
 * bills have drawn from the line.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 实体类 Bill_BuyQCBill 存放所有属性
    /// </summary>
    [Serializable]
    [TableMapper("Bill_BuyQCBill", "采购质检明细表 一张送检对应一张质检")]
    public class Bill_BuyQCBill
    {
        #region Constructor

        /// <summary>
        /// Leaves every property at its CLR default: 0 for numbers, false for flags and null for
        /// strings.
        /// </summary>
        public Bill_BuyQCBill() { }


        #endregion

        #region 属性

        /// <summary>
        /// CBill单据的单据编号，RBill是Null
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "bigint", ColumnDescription = "单据编号")]
        public long BillNumberId { get; set; }


        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }

        /// <summary>
        /// ID is both primary key and identity, so its value comes from the database; a freshly
        /// built instance carries 0 here.
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", ColumnDescription = "自增ID", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }


        /// <summary>
        /// Qty and every other NUMERIC(28,8) column keep eight decimals and up to twenty digits
        /// before the point, so 12.345678901 is stored as 12.34567890.
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检数量")]
        public decimal Qty { get; set; }

        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT", ColumnDescription = "浮动换算单位")]
        public int FloatUID { get; set; }



        /// <summary>
        /// FloatQty is kept next to Qty rather than computed from it. Nothing in this class derives
        /// one from the other, so a caller changing one has to set the other as well.
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检浮动数量")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 当前单据浮动换算率：率是针对那个单位名称的，那么就是与计价单位的换算率
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检数量基本单位浮动换算率")]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// FloatUnitMsg has no ColumnDescription and is capped at 100 characters, while the
        /// qualified-quantity counterpart QCFloatUnitMsg allows 4000.
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { get; set; }



        /// <summary>
        /// The QCFloat* trio repeats the unit, rate and text for the qualified quantity, separate
        /// from the FloatUID set used for the inspected quantity, so the two may use different
        /// units.
        /// </summary>
        [ColumnMapper(ColumnName = "QCFloatUID", ColumnDataType = "INT", ColumnDescription = "合格基本单位浮动换算单位")]
        public int QCFloatUID { get; set; }

        [ColumnMapper(ColumnName = "QCFloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "合格基本单位浮动换算率")]
        public decimal QCFloatUnitRate { get; set; }

        [ColumnMapper(ColumnName = "QCFloatUnitMsg", ColumnDataType = "NVARCHAR(4000)")]
        public string QCFloatUnitMsg { get; set; }




        /// <summary>
        /// QualifiedQty and FailQty each have a float twin; nothing here enforces that qualified
        /// plus failed equals Qty.
        /// </summary>
        [ColumnMapper(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格数量")]
        public decimal QualifiedQty { get; set; }

        [ColumnMapper(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格浮动数量")]
        public decimal QualifiedFloatQty { get; set; }

        [ColumnMapper(ColumnName = "FailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格数量")]
        public decimal FailQty { get; set; }

        [ColumnMapper(ColumnName = "FailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动数量")]
        public decimal FailFloatQty { get; set; }




        /// <summary>
        /// 质检单下游 让步接收总数量：引用合并之后，如果有一条记录选择让步接收，那么总的是让步接收的
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量")]
        public decimal ConcessionQty { get; set; }


        /// <summary>
        /// 拒收总数量：引用合并之后，如果有一条记录选择让步接收，那么总的是让步接收的
        /// </summary>
        [ColumnMapper(ColumnName = "RejectQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收总数量")]
        public decimal RejectQty { get; set; }

        /// <summary>
        /// 质检单下游 让步接收浮动总数量：引用合并之后，如果有一条记录选择让步接收，那么总的是让步接收的浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收浮动总数量")]
        public decimal ConcessionFloatQty { get; set; }

        /// <summary>
        /// 拒收浮动总数量：引用合并之后，如果有一条记录选择让步接收，那么总的是让步接收的浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "RejectFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收浮动总数量")]
        public decimal RejectFloatQty { get; set; }

        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks { get; set; }

        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        public bool Draft { get; set; }
        #region 来源单据

        /// <summary>
        /// Header IDs of source bills are long (BIGINT) and detail IDs are int, the same widths
        /// used for this row's own BillNumberId and ID.
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "来源单据主表ID：送检单")]
        public long FromBillNumberID { get; set; }

        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:送检单")]
        public int FromBillID { get; set; }

        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型:送检单")]
        public int FromBillType { get; set; }

        /// <summary>
        /// The Order* trio points straight at the purchase order line, in addition to the
        /// inspection-request link above, so a query can reach the order without going through the
        /// request.
        /// </summary>
        [ColumnMapper(ColumnName = "OrderBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "订单单据主表ID")]
        public long OrderBillNumberID { get; set; }

        [ColumnMapper(ColumnName = "OrderBillID", ColumnDataType = "INT", ColumnDescription = "订单明细ID")]
        public int OrderBillID { get; set; }

        [ColumnMapper(ColumnName = "OrderBillType", ColumnDataType = "INT", ColumnDescription = "订单类型")]
        public int OrderBillType { get; set; }

        #endregion

        #region 被引用情况

        /// <summary>
        /// 总数量， 引用的是合格，那么返回的数量就只是合格的，不足的合格会 反写到不良品数量上，引用的是不良品，那么返回也是不良品
        /// 也就是说，这里面存储的是引用的数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReferTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的草稿总数量，包含不良品，合格")]
        public decimal ReferTotalQty { get; set; }


        /// <summary>
        /// Refer* columns count what draft inbound bills reference and Reach* what posted ones do.
        /// The *Total* forms include both defective and qualified quantity, and the plain forms
        /// cover qualified quantity only.
        /// </summary>
        [ColumnMapper(ColumnName = "ReachTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的过账总数量，包含不良品，合格")]
        public decimal ReachTotalQty { get; set; }

        [ColumnMapper(ColumnName = "ReferFloatTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的草稿总浮动数量，包含不良品，合格")]
        public decimal ReferFloatTotalQty { get; set; }

        [ColumnMapper(ColumnName = "ReachFloatTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的过账总浮动数量，包含不良品，合格")]
        public decimal ReachFloatTotalQty { get; set; }

        [ColumnMapper(ColumnName = "ReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的合格草稿数量")]
        public decimal ReferQty { get; set; }

        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的合格过账数量")]
        public decimal ReachQty { get; set; }

        [ColumnMapper(ColumnName = "ReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的合格草稿浮动数量")]
        public decimal ReferFloatQty { get; set; }

        [ColumnMapper(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的合格过账浮动数量")]
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        /// ShowOrder has no description; going by its use in Bill_BuyQCRejectBill, it holds the
        /// detail sort value.
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }

        #endregion

        [ColumnMapper(ColumnName = "RelativeRowID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "关联ID")]
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 采购质检单下游采购入库：采购入库生成之后，将入库单的质检ID写入到质检单，如果单据已过账，那么就不允许修改，取消审核等；
        /// 保存之后不允许修改，因为修改影响到的范围太大了，因为可能可能是要拆分开的，那么如果修改那么原先引用的就不存在了
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，采购入库单")]
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// Kept apart from IsBillRefer, so a line can be marked as used by an inbound bill and by a
        /// rejection bill independently. Bill_BuyQCRejectBill rows point back to this table through
        /// their FromBillID.
        /// </summary>
        [ColumnMapper(ColumnName = "IsRejectBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，采购拒收单")]
        public bool IsRejectBillRefer { get; set; }

        #endregion
    }
}
