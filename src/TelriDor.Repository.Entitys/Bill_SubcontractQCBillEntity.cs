/*
 * Maps one row of the Bill_SubcontractQCBill table to a plain property bag through JalviTec.ORM
 * attributes. TableMapper names the table, and each ColumnMapper gives a column's name, SQL type
 * and description, so the class has no logic and all reading and writing goes through the ORM. The
 * columns form groups: bill keys, the inspected, qualified and failed quantities, the concession,
 * reject and trash totals, links back to the source inspection request and the order, and draft
 * (Refer) and posted (Reach) counters for downstream receipt bills. Most quantities come in pairs,
 * a base-unit value and a floating-unit value, with a unit id and a conversion rate beside them.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 委外质检明细表
    /// 一张送检对应一张质检
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SubcontractQCBill", "委外质检明细表 一张送检对应一张质检")]
    public class Bill_SubcontractQCBillEntity
    {
        #region Properties
        /// <summary>
        /// BillNumberId and BillType name the header bill that owns this detail row, while ID below
        /// is the row's own key.
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", ColumnDescription = "单据编号")]
        public long BillNumberId { get; set; }
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }
        /// <summary>
        /// Primary key and identity column, so the database generates the value on insert. Per
        /// their column descriptions, the fail-handling table points at it through Billid and the
        /// reject table through FromBillID.
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "自增ID")]
        public long ID { get; set; }
        /// <summary>
        /// Every NUMERIC(28,8) column keeps 20 digits before the decimal point and 8 after it,
        /// which fits C# decimal. A value such as 0.123456789 cannot keep its ninth decimal once it
        /// is stored.
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检数量")]
        public decimal Qty { get; set; }
        /// <summary>
        /// FloatUID, FloatQty and FloatUnitRate describe the inspected quantity in a floating
        /// conversion unit. The QC-prefixed group below does the same for the qualified quantity,
        /// so the two can use different units.
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT", ColumnDescription = "浮动换算单位")]
        public int FloatUID { get; set; }
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检浮动数量")]
        public decimal FloatQty { get; set; }
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检数量基本单位浮动换算率")]
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// Free-text unit message with no column description, limited to 100 characters, against
        /// 4000 for QCFloatUnitMsg.
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { get; set; }
        [ColumnMapper(ColumnName = "QCFloatUID", ColumnDataType = "INT", ColumnDescription = "合格浮动换算单位")]
        public int QCFloatUID { get; set; }
        [ColumnMapper(ColumnName = "QCFloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "合格基本单位浮动换算率")]
        public decimal QCFloatUnitRate { get; set; }
        [ColumnMapper(ColumnName = "QCFloatUnitMsg", ColumnDataType = "NVARCHAR(4000)")]
        public string QCFloatUnitMsg { get; set; }
        /// <summary>
        /// Per their descriptions, the qualified and failed amounts are in base units, and each has
        /// a float twin holding the same amount in the floating unit.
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
        /// The concession, reject and trash totals, each with a float twin, record how the failed
        /// amount is disposed of. The per-scheme rows are in Bill_SubcontractQCFailBill, whose
        /// FailType separates reject from concession.
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量")]
        public decimal ConcessionQty { get; set; }
        [ColumnMapper(ColumnName = "RejectQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收总数量")]
        public decimal RejectQty { get; set; }
        [ColumnMapper(ColumnName = "ConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收浮动总数量")]
        public decimal ConcessionFloatQty { get; set; }
        [ColumnMapper(ColumnName = "RejectFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收浮动总数量")]
        public decimal RejectFloatQty { get; set; }
        [ColumnMapper(ColumnName = "TrashQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量")]
        public decimal TrashQty { get; set; }
        [ColumnMapper(ColumnName = "TrashFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废浮动总数量")]
        public decimal TrashFloatQty { get; set; }
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks { get; set; }
        /// <summary>
        /// BIT column mapped to bool; it has no column description, so its meaning rests on the
        /// code that writes it.
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        public bool Draft { get; set; }
        /// <summary>
        /// FromBillNumberID, FromBillID and FromBillType point back to the header, detail row and
        /// bill type of the inspection request (送检单) this QC row was created from.
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "INT", ColumnDescription = "来源单据主表ID：送检单")]
        public long FromBillNumberID { get; set; }
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:送检单")]
        public long FromBillID { get; set; }
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型:送检单")]
        public int FromBillType { get; set; }
        /// <summary>
        /// The TaskBill columns link to the order header, order detail row and order type behind
        /// the inspection, all held as int properties.
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillNumberID", ColumnDataType = "INT", ColumnDescription = "订单单据主表ID")]
        public int TaskBillNumberID { get; set; }
        [ColumnMapper(ColumnName = "TaskBillID", ColumnDataType = "INT", ColumnDescription = "订单明细ID")]
        public int TaskBillID { get; set; }
        [ColumnMapper(ColumnName = "TaskBillType", ColumnDataType = "INT", ColumnDescription = "订单类型")]
        public int TaskBillType { get; set; }
        /// <summary>
        /// Refer columns count draft downstream completion receipts and Reach columns count posted
        /// ones. Per their descriptions, the Total variants exclude rejected quantity, while
        /// ReferQty through ReachFloatQty are the amounts the completion receipt quotes.
        /// </summary>
        [ColumnMapper(ColumnName = "ReferTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库草稿数量（不含拒收）")]
        public decimal ReferTotalQty { get; set; }
        [ColumnMapper(ColumnName = "ReachTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库过账数量（不含拒收）")]
        public decimal ReachTotalQty { get; set; }
        [ColumnMapper(ColumnName = "ReferFloatTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库草稿浮动数量（不含拒收）")]
        public decimal ReferFloatTotalQty { get; set; }
        [ColumnMapper(ColumnName = "ReachFloatTotalQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库过账浮动数量（不含拒收）")]
        public decimal ReachFloatTotalQty { get; set; }
        [ColumnMapper(ColumnName = "ReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的草稿数量")]
        public decimal ReferQty { get; set; }
        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的的过账数量")]
        public decimal ReachQty { get; set; }
        [ColumnMapper(ColumnName = "ReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的的草稿浮动数量")]
        public decimal ReferFloatQty { get; set; }
        [ColumnMapper(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "完工入库引用的的过账浮动数量")]
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// ShowOrder orders the detail rows within one bill, and RelativeRowID is a string link of
        /// up to 200 characters.
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }
        [ColumnMapper(ColumnName = "RelativeRowID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "关联ID")]
        public string RelativeRowID { get; set; }
        /// <summary>
        /// IsBillRefer and IsRejectBillRefer are BIT flags for whether a downstream bill quotes
        /// this row. Both carry the same description, so only the column name tells them apart.
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，委外完工入库单")]
        public bool IsBillRefer { get; set; }
        [ColumnMapper(ColumnName = "IsRejectBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，委外完工入库单")]
        public bool IsRejectBillRefer { get; set; }
        /// <summary>
        /// TINYINT held in a byte. Per its description, 0 means not enabled, 1 full inspection, 2
        /// sampling and 3 exempt.
        /// </summary>
        [ColumnMapper(ColumnName = "PQType", ColumnDataType = "TINYINT", ColumnDescription = "质检方式 0=不启用、1=全检、2=抽检、3=免检                                                                            PKInteger    //<<自增长>>")]
        public byte PQType { get; set; }
        /// <summary>
        /// The PQReach fields hold the inspection request's base quantity, float quantity and
        /// base-unit conversion rate as recorded on this row.
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "送检基本单位数量")]
        public decimal PQReachQty { get; set; }
        [ColumnMapper(ColumnName = "PQReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "送检基本单位浮动数量")]
        public decimal PQReachFloatQty { get; set; }
        [ColumnMapper(ColumnName = "PQReachFloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "送检单基本单位浮动换算率")]
        public decimal PQReachFloatUnitRate { get; set; }
        /// <summary>
        /// IsDone and IsRejectDone are TINYINT bytes rather than bools, so they can hold any value
        /// from 0 to 255. Per its description, IsDone marks the row finished once the posted
        /// receipt write-backs reach both the qualified quantity and the concession quantity.
        /// </summary>
        [ColumnMapper(ColumnName = "IsDone", ColumnDataType = "TINYINT", ColumnDescription = "是否转单完成（入库过账回写合格数>=合格数量 && 入库过账回写让步数>=让步数量 ）")]
        public byte IsDone { get; set; }
        [ColumnMapper(ColumnName = "IsRejectDone", ColumnDataType = "TINYINT", ColumnDescription = "是否拒收完成")]
        public byte IsRejectDone { get; set; }
        /// <summary>
        /// The Concession and Trash Refer/Reach groups split those totals into draft and posted
        /// downstream amounts, each with a float twin.
        /// </summary>
        [ColumnMapper(ColumnName = "ConcessionReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的草稿数量")]
        public decimal ConcessionReferQty { get; set; }
        [ColumnMapper(ColumnName = "ConcessionReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的过账数量")]
        public decimal ConcessionReachQty { get; set; }
        [ColumnMapper(ColumnName = "ConcessionReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的草稿浮动数量")]
        public decimal ConcessionReferFloatQty { get; set; }
        [ColumnMapper(ColumnName = "ConcessionReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量的过账浮动数量")]
        public decimal ConcessionReachFloatQty { get; set; }
        [ColumnMapper(ColumnName = "TrashReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的草稿数量")]
        public decimal TrashReferQty { get; set; }
        [ColumnMapper(ColumnName = "TrashReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的过账数量")]
        public decimal TrashReachQty { get; set; }
        [ColumnMapper(ColumnName = "TrashReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的草稿浮动数量")]
        public decimal TrashReferFloatQty { get; set; }
        [ColumnMapper(ColumnName = "TrashReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量的过账浮动数量")]
        public decimal TrashReachFloatQty { get; set; }

        #endregion Properties
    }
}
