/*
 * Maps rows of the Bill_SelfMadeQCRejectBill table to a serializable class in which each property
 * reads and writes its own private backing field. The TableMapper and ColumnMapper attributes
 * carry the column names, SQL types and descriptive text. A row points back to its source through
 * FromBillNumberID, FromBillID, FromBillType and FromFailBillID, and it carries a pair of
 * quantities; no logic ties these values together here.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// Unlike an empty description, the second TableMapper argument here carries the table's
    /// descriptive text.
    /// </summary>
    [TableMapper("Bill_SelfMadeQCRejectBill", "生产拒收通知单")]
    [Serializable]
    public class Bill_SelfMadeQCRejectBill
    {
        /// <summary>
        /// The parameterless constructor does nothing, so ints and decimals start at 0 and Remarks
        /// starts at null until assigned.
        /// </summary>
        public Bill_SelfMadeQCRejectBill()
        { }

        /// <summary>
        /// Id is the only column in this class flagged as both primary key and identity.
        /// </summary>
        private int _id;
        /// <summary>
        /// 编号
        /// </summary>
        [ColumnMapper(ColumnName = "Id", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "编号")]
        public int Id { get { return this._id; } set { this._id = value; } }



        private int _billnumberid;
        /// <summary>
        /// 父编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "INT", ColumnDescription = "父编号")]
        public int BillNumberID { get { return this._billnumberid; } set { this._billnumberid = value; } }



        private int _billtype;
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get { return this._billtype; } set { this._billtype = value; } }



        /// <summary>
        /// The From... values are stored as separate ints, with no check that they refer to the
        /// same source row.
        /// </summary>
        private int _frombillnumberid;
        /// <summary>
        /// 来源单据主表ID：质检单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "INT", ColumnDescription = "来源单据主表ID：质检单")]
        public int FromBillNumberID { get { return this._frombillnumberid; } set { this._frombillnumberid = value; } }



        private int _frombillid;
        /// <summary>
        /// 来源单据明细ID:质检单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:质检单")]
        public int FromBillID { get { return this._frombillid; } set { this._frombillid = value; } }



        private int _frombilltype;
        /// <summary>
        /// 来源单据类型:质检单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "来源单据类型:质检单")]
        public int FromBillType { get { return this._frombilltype; } set { this._frombilltype = value; } }



        /// <summary>
        /// Remarks is capped by its NVARCHAR(600) column; this class does not check the length.
        /// </summary>
        private string _remarks;
        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks { get { return this._remarks; } set { this._remarks = value; } }



        private int _fromfailbillid;
        /// <summary>
        /// 来源单据明细ID:不良处理Grid的ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromFailBillID", ColumnDataType = "INT", ColumnDescription = "来源单据明细ID:不良处理Grid的ID")]
        public int FromFailBillID { get { return this._fromfailbillid; } set { this._fromfailbillid = value; } }



        /// <summary>
        /// Qty and FloatQty are both NUMERIC(28,8) and keep 8 fractional digits. This class does
        /// not derive one from the other.
        /// </summary>
        private decimal _qty;
        /// <summary>
        /// 处理数量
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理数量")]
        public decimal Qty { get { return this._qty; } set { this._qty = value; } }



        private decimal _floatqty;
        /// <summary>
        /// 处理浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "处理浮动数量")]
        public decimal FloatQty { get { return this._floatqty; } set { this._floatqty = value; } }
    }
}
