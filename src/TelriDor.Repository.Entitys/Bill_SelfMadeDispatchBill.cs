/*
 * Describes one row of the Bill_SelfMadeDispatchBill table as a plain object for the JalviTec ORM.
 * The class-level TableMapper names the table, and each public property carries a ColumnMapper
 * that gives its column name and SQL type. The class holds no logic: every value is a stored
 * column that is read or written as a whole, so totals, flags and quantities agree only if the
 * code that fills them keeps them so. Most columns are quantities in NUMERIC(28,8), and many of
 * them are paired with a counterpart whose name adds Float. TINYINT and BIT columns hold progress
 * flags.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// Serializable lets the runtime serializers handle the object, which here means the
    /// compiler-generated backing field of every auto-property, each of them a value type or a
    /// string.
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeDispatchBill", "")]
    public class Bill_SelfMadeDispatchBill
    {
        /// <summary>
        /// The constructor sets nothing, so a new instance has zero in every number, false in every
        /// bool, null in every string and DateTime.MinValue in both dates until a caller or the ORM
        /// fills them.
        /// </summary>
        public Bill_SelfMadeDispatchBill()
        {
            
        }
        
        /// <summary>
        /// Marked as identity and primary key, so the database generates this value when a row is
        /// inserted. A new instance carries zero here until a saved or loaded row supplies it.
        /// </summary>
        [ColumnMapper(ColumnName = "ID",ColumnDataType = "INT", IsIdentity = true, IsPrimaryKey = true)]
        public long ID { get; set; }
        
        [ColumnMapper(ColumnName = "BillNumberId",ColumnDataType = "INT")]
        public long BillNumberId { get; set; }
        
        [ColumnMapper(ColumnName = "BillType",ColumnDataType = "INT")]
        public int BillType { get; set; }
        
        /// <summary>
        /// PID, BID, WID, EID, UID and SID are plain INT columns, and nothing in this class checks
        /// or links their values.
        /// </summary>
        [ColumnMapper(ColumnName = "PID",ColumnDataType = "INT")]
        public int PID { get; set; }
        
        [ColumnMapper(ColumnName = "BID",ColumnDataType = "INT")]
        public int BID { get; set; }
        
        [ColumnMapper(ColumnName = "WID",ColumnDataType = "INT")]
        public int WID { get; set; }
        
        [ColumnMapper(ColumnName = "EID",ColumnDataType = "INT")]
        public int EID { get; set; }
        
        [ColumnMapper(ColumnName = "UID",ColumnDataType = "INT")]
        public int UID { get; set; }
        
        [ColumnMapper(ColumnName = "ItemID",ColumnDataType = "INT")]
        public int ItemID { get; set; }
        
        [ColumnMapper(ColumnName = "ShowOrder",ColumnDataType = "INT")]
        public int ShowOrder { get; set; }
        
        [ColumnMapper(ColumnName = "ProcedureFlowID",ColumnDataType = "INT")]
        public int ProcedureFlowID { get; set; }
        
        /// <summary>
        /// TINYINT columns map to byte, so they hold 0 to 255. What the individual values mean is
        /// decided by code outside this class.
        /// </summary>
        [ColumnMapper(ColumnName = "ProcedureType",ColumnDataType = "TINYINT")]
        public byte ProcedureType { get; set; }
        
        /// <summary>
        /// NVARCHAR(600) holds up to 600 characters, but the property accepts any length or null
        /// and makes no check of its own.
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks",ColumnDataType = "NVARCHAR(600)")]
        public string Remarks { get; set; }
        
        [ColumnMapper(ColumnName = "StopReason",ColumnDataType = "NVARCHAR(600)")]
        public string StopReason { get; set; }
        
        /// <summary>
        /// NUMERIC(28,8) keeps 28 digits, 8 of them after the decimal point, so the whole part may
        /// have at most 20 digits. For example, 12.123456789 has nine decimals, one more than the
        /// column stores.
        /// </summary>
        [ColumnMapper(ColumnName = "Qty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal Qty { get; set; }
        
        [ColumnMapper(ColumnName = "HandOverQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal HandOverQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReceiveQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReceiveQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReachQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReachFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachFloatQty { get; set; }
        
        /// <summary>
        /// FloatUID and FloatUnitRate are stored beside the Float quantity columns. No code here
        /// converts between a quantity and its Float counterpart, so any rate is applied by the
        /// caller.
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID",ColumnDataType = "INT")]
        public int FloatUID { get; set; }
        
        [ColumnMapper(ColumnName = "FloatUnitRate",ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatUnitRate { get; set; }
        
        [ColumnMapper(ColumnName = "GoodsNumber",ColumnDataType = "NVARCHAR(200)")]
        public string GoodsNumber { get; set; }
        
        /// <summary>
        /// DateTime is not nullable, so an unset date is DateTime.MinValue, in the year 1. SQL
        /// Server's DATETIME type starts in 1753, so on that server both dates need a real value
        /// before the row is saved.
        /// </summary>
        [ColumnMapper(ColumnName = "StartDate",ColumnDataType = "DATETIME")]
        public DateTime StartDate { get; set; }
        
        [ColumnMapper(ColumnName = "EndDate",ColumnDataType = "DATETIME")]
        public DateTime EndDate { get; set; }
        
        /// <summary>
        /// UsedDays is its own stored column and is not computed here from StartDate and EndDate,
        /// so a change to either date leaves it as it was.
        /// </summary>
        [ColumnMapper(ColumnName = "UsedDays",ColumnDataType = "NUMERIC(28,8)")]
        public decimal UsedDays { get; set; }
        
        [ColumnMapper(ColumnName = "RelativeProductRowID",ColumnDataType = "INT")]
        public int RelativeProductRowID { get; set; }
        
        [ColumnMapper(ColumnName = "SID",ColumnDataType = "INT")]
        public int SID { get; set; }
        
        [ColumnMapper(ColumnName = "FromBillNumberID",ColumnDataType = "INT")]
        public int FromBillNumberID { get; set; }
        
        [ColumnMapper(ColumnName = "FromBillID",ColumnDataType = "INT")]
        public int FromBillID { get; set; }
        
        [ColumnMapper(ColumnName = "FromBillType",ColumnDataType = "INT")]
        public int FromBillType { get; set; }
        
        [ColumnMapper(ColumnName = "QualifiedQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal QualifiedQty { get; set; }
        
        [ColumnMapper(ColumnName = "SelfMadeScrapQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SelfMadeScrapQty { get; set; }
        
        [ColumnMapper(ColumnName = "MaterialScrapQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialScrapQty { get; set; }
        
        [ColumnMapper(ColumnName = "ConcessionQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ConcessionQty { get; set; }
        
        [ColumnMapper(ColumnName = "HandOverState",ColumnDataType = "TINYINT")]
        public byte HandOverState { get; set; }
        
        /// <summary>
        /// The Sum scrap columns are stored, not derived. Nothing in this class adds
        /// MaterialScrapQty and SelfMadeScrapQty into these totals, so they change only when they
        /// are set directly.
        /// </summary>
        [ColumnMapper(ColumnName = "SumMaterialScrapQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumMaterialScrapQty { get; set; }
        
        [ColumnMapper(ColumnName = "SumSelfMadeScrapQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumSelfMadeScrapQty { get; set; }
        
        [ColumnMapper(ColumnName = "SumScrapQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumScrapQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReceiveTrashQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReceiveTrashQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReceiveNormalQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReceiveNormalQty { get; set; }
        
        /// <summary>
        /// FloatQty begins the Float counterparts of the quantity columns above, in the same order
        /// from Qty through ReceiveNormalQty. The exception is ReachQty, whose counterpart
        /// ReachFloatQty sits beside it. Each is an independent column.
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "HandOverFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal HandOverFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReceiveFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReceiveFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "QualifiedFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal QualifiedFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "SelfMadeScrapFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SelfMadeScrapFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "MaterialScrapFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialScrapFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "ConcessionFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ConcessionFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "SumMaterialScrapFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumMaterialScrapFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "SumSelfMadeScrapFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumSelfMadeScrapFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "SumScrapFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumScrapFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReceiveTrashFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReceiveTrashFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "ReceiveNormalFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReceiveNormalFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "SelfMadeType",ColumnDataType = "TINYINT")]
        public byte SelfMadeType { get; set; }
        
        /// <summary>
        /// IsStop is a BIT mapped to bool and sits apart from StopReason. The class does not tie
        /// the two, so StopReason may be null while IsStop is true, and the reverse.
        /// </summary>
        [ColumnMapper(ColumnName = "IsStop",ColumnDataType = "BIT")]
        public bool IsStop { get; set; }
        
        /// <summary>
        /// IsDone, IsHandOverRefer and IsReceiveRefer are TINYINT bytes rather than bools, so
        /// unlike IsStop they can hold values other than 0 and 1.
        /// </summary>
        [ColumnMapper(ColumnName = "IsDone",ColumnDataType = "TINYINT")]
        public byte IsDone { get; set; }
        
        [ColumnMapper(ColumnName = "IsHandOverRefer",ColumnDataType = "TINYINT")]
        public byte IsHandOverRefer { get; set; }
        
        [ColumnMapper(ColumnName = "IsReceiveRefer",ColumnDataType = "TINYINT")]
        public byte IsReceiveRefer { get; set; }
        
        [ColumnMapper(ColumnName = "ReportQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReportQty { get; set; }
        
        [ColumnMapper(ColumnName = "IsPQBillRefer",ColumnDataType = "BIT")]
        public bool IsPQBillRefer { get; set; }
        
        /// <summary>
        /// The PQ columns form a separate set of reach, qualified, concession, reject and trash
        /// quantities, each with a Float counterpart, plus an IsPQDone byte. They are stored
        /// independently of the quantities above that lack the PQ prefix.
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQReachFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "IsPQDone",ColumnDataType = "TINYINT")]
        public byte IsPQDone { get; set; }
        
        [ColumnMapper(ColumnName = "PQQualifiedQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQQualifiedFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQConcessionQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQConcessionFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQRejectQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQRejectFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectFloatQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQTrashQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashQty { get; set; }
        
        [ColumnMapper(ColumnName = "PQTrashFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashFloatQty { get; set; }
        
        /// <summary>
        /// IsQCDone and the two QC reach columns close the row with another progress group, laid
        /// out like the PQ reach pair. Nothing here keeps QCReachQty at or below Qty.
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone",ColumnDataType = "TINYINT")]
        public byte IsQCDone { get; set; }
        
        [ColumnMapper(ColumnName = "QCReachQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal QCReachQty { get; set; }
        
        [ColumnMapper(ColumnName = "QCReachFloatQty",ColumnDataType = "NUMERIC(28,8)")]
        public decimal QCReachFloatQty { get; set; }
    }
}
