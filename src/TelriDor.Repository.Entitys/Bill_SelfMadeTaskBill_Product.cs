using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 此类对应 Bill_SelfMadeTaskBill_Product 表
    /// </summary>
    [Serializable]
    [TableMapperAttribute("Bill_SelfMadeTaskBill_Product", "")]
    public class Bill_SelfMadeTaskBill_Product
    {
        /// <summary>
        /// The empty constructor leaves every field at its .NET default: all quantities, rates and
        /// totals start at 0, the flags start at false, the byte status fields (FinishType,
        /// ProcedureType, IsPQDone, IsQCDone, PQType, IsStop) start at 0, and Remarks, GoodsNumber
        /// and StopReason start as null, which their nullable columns accept. StartDate and EndDate
        /// start at DateTime.MinValue (year 1). That is earlier than the SQL DATETIME type can
        /// hold, so both must be set before the row is written to their not-null columns.
        /// BillNumberID and ID are long properties over INT columns, so their values must stay
        /// within the Int32 range when stored.
        /// </summary>
        public Bill_SelfMadeTaskBill_Product()
        {         
            
        }

        /// <summary>
        /// [BillNumberID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "BillNumberID", ColumnDataType = "INT")]
        public long BillNumberID { get; set; }

        /// <summary>
        /// [BillType] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType { get; set; }

        /// <summary>
        /// [ID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public long ID { get; set; }

        /// <summary>
        /// [SID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { get; set; }

        /// <summary>
        /// [WID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "WID", ColumnDataType = "INT")]
        public int WID { get; set; }

        /// <summary>
        /// [PID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PID", ColumnDataType = "INT")]
        public int PID { get; set; }

        /// <summary>
        /// [ItemID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ItemID", ColumnDataType = "INT")]
        public int ItemID { get; set; }

        /// <summary>
        /// [Qty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Qty { get; set; }

        /// <summary>
        /// [UID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "UID", ColumnDataType = "INT")]
        public int UID { get; set; }

        /// <summary>
        /// [ClientBID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ClientBID", ColumnDataType = "INT")]
        public int ClientBID { get; set; }

        /// <summary>
        /// [StartDate] datetime,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "StartDate", ColumnDataType = "DATETIME")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// [EndDate] datetime,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "EndDate", ColumnDataType = "DATETIME")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// [Remarks] nvarchar(600),null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)")]
        public string Remarks { get; set; }

        /// <summary>
        /// [FromBillNumberId] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "FromBillNumberId", ColumnDataType = "INT")]
        public int FromBillNumberId { get; set; }

        /// <summary>
        /// [FromBillType] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "FromBillType", ColumnDataType = "INT")]
        public int FromBillType { get; set; }

        /// <summary>
        /// [FromBillID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "FromBillID", ColumnDataType = "INT")]
        public int FromBillID { get; set; }

        /// <summary>
        /// [EID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "EID", ColumnDataType = "INT")]
        public int EID { get; set; }

        /// <summary>
        /// [TaskTime] numeric(28, 8),null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "TaskTime", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaskTime { get; set; }

        /// <summary>
        /// [ReachQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachQty { get; set; }

        /// <summary>
        /// [IsReceive] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsReceive", ColumnDataType = "BIT")]
        public bool IsReceive { get; set; }

        /// <summary>
        /// [IsBaseUnitID] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsBaseUnitID", ColumnDataType = "BIT")]
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// [FloatUID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "FloatUID", ColumnDataType = "INT")]
        public int FloatUID { get; set; }

        /// <summary>
        /// [FloatUnitRate] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// [FloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// [ReachFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        /// [ShowOrder] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }

        /// <summary>
        /// [RelativeProductRowID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "RelativeProductRowID", ColumnDataType = "INT")]
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// [IsReceiveRefer] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsReceiveRefer", ColumnDataType = "BIT")]
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// [IsMaterialRefer] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsMaterialRefer", ColumnDataType = "BIT")]
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// [IsMaterialBackRefer] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsMaterialBackRefer", ColumnDataType = "BIT")]
        public bool IsMaterialBackRefer { get; set; }

        /// <summary>
        /// [MaterialQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "MaterialQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialQty { get; set; }

        /// <summary>
        /// [MaterialBackQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "MaterialBackQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialBackQty { get; set; }

        /// <summary>
        /// [MaterialFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "MaterialFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialFloatQty { get; set; }

        /// <summary>
        /// [MaterialBackFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "MaterialBackFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialBackFloatQty { get; set; }

        /// <summary>
        /// [SelfMadeType] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "SelfMadeType", ColumnDataType = "INT")]
        public int SelfMadeType { get; set; }

        /// <summary>
        /// [GoodsNumber] nvarchar(400),null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(400)")]
        public string GoodsNumber { get; set; }

        /// <summary>
        /// [QPQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "QPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QPQty { get; set; }

        /// <summary>
        /// [QPFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "QPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QPFloatQty { get; set; }

        /// <summary>
        /// [DPQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "DPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DPQty { get; set; }

        /// <summary>
        /// [DPFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "DPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DPFloatQty { get; set; }

        /// <summary>
        /// [TrashQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "TrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashQty { get; set; }

        /// <summary>
        /// [TrashFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "TrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashFloatQty { get; set; }

        /// <summary>
        /// [RedoDPQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "RedoDPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoDPQty { get; set; }

        /// <summary>
        /// [RedoDPFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "RedoDPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoDPFloatQty { get; set; }

        /// <summary>
        /// [RedoTrashQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "RedoTrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoTrashQty { get; set; }

        /// <summary>
        /// [RedoTrashFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "RedoTrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoTrashFloatQty { get; set; }

        /// <summary>
        /// [FinishType] tinyint,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "FinishType", ColumnDataType = "TINYINT")]
        public byte FinishType { get; set; }

        /// <summary>
        /// [TrashInStockQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "TrashInStockQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashInStockQty { get; set; }

        /// <summary>
        /// [TrashInStockFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "TrashInStockFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashInStockFloatQty { get; set; }

        /// <summary>
        /// [InStockQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "InStockQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InStockQty { get; set; }

        /// <summary>
        /// [InStockFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "InStockFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InStockFloatQty { get; set; }

        /// <summary>
        /// [UndoneDPQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "UndoneDPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneDPQty { get; set; }

        /// <summary>
        /// [UndoneDPFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "UndoneDPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneDPFloatQty { get; set; }

        /// <summary>
        /// [UndoneTrashQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "UndoneTrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneTrashQty { get; set; }

        /// <summary>
        /// [UndoneTrashFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "UndoneTrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneTrashFloatQty { get; set; }

        /// <summary>
        /// [ProcedureType] tinyint,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ProcedureType", ColumnDataType = "TINYINT")]
        public byte ProcedureType { get; set; }

        /// <summary>
        /// [ProcedureFlowID] int,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ProcedureFlowID", ColumnDataType = "INT")]
        public int ProcedureFlowID { get; set; }

        /// <summary>
        /// [DispatchQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "DispatchQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DispatchQty { get; set; }

        /// <summary>
        /// [HandOverQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "HandOverQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal HandOverQty { get; set; }

        /// <summary>
        /// [ReportQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ReportQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReportQty { get; set; }

        /// <summary>
        /// [QualifiedQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "QualifiedQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// [ConcessionQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ConcessionQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// [MaterialScrapQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "MaterialScrapQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialScrapQty { get; set; }

        /// <summary>
        /// [SelfMadeScrapQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "SelfMadeScrapQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SelfMadeScrapQty { get; set; }

        /// <summary>
        /// [QualifiedFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "QualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// [ConcessionFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "ConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ConcessionFloatQty { get; set; }

        /// <summary>
        /// [MaterialScrapFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "MaterialScrapFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialScrapFloatQty { get; set; }

        /// <summary>
        /// [SelfMadeScrapFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "SelfMadeScrapFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SelfMadeScrapFloatQty { get; set; }

        /// <summary>
        /// [DispatchFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "DispatchFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DispatchFloatQty { get; set; }

        /// <summary>
        /// [HandOverFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "HandOverFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal HandOverFloatQty { get; set; }

        /// <summary>
        /// [IsDispatchRefer] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsDispatchRefer", ColumnDataType = "BIT")]
        public bool IsDispatchRefer { get; set; }

        /// <summary>
        /// [IsTicketRefer] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsTicketRefer", ColumnDataType = "BIT")]
        public bool IsTicketRefer { get; set; }

        /// <summary>
        /// [IsPQBillRefer] bit,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsPQBillRefer", ColumnDataType = "BIT")]
        public bool IsPQBillRefer { get; set; }

        /// <summary>
        /// [PQReachQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachQty { get; set; }

        /// <summary>
        /// [PQReachFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachFloatQty { get; set; }

        /// <summary>
        /// [IsPQDone] tinyint,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsPQDone", ColumnDataType = "TINYINT")]
        public byte IsPQDone { get; set; }

        /// <summary>
        /// [PQQualifiedQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQQualifiedQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedQty { get; set; }

        /// <summary>
        /// [PQQualifiedFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQQualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedFloatQty { get; set; }

        /// <summary>
        /// [PQConcessionQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQConcessionQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionQty { get; set; }

        /// <summary>
        /// [PQConcessionFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionFloatQty { get; set; }

        /// <summary>
        /// [PQRejectQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQRejectQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectQty { get; set; }

        /// <summary>
        /// [PQRejectFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQRejectFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectFloatQty { get; set; }

        /// <summary>
        /// [PQTrashQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQTrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashQty { get; set; }

        /// <summary>
        /// [PQTrashFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQTrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashFloatQty { get; set; }

        /// <summary>
        /// [IsQCDone] tinyint,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsQCDone", ColumnDataType = "TINYINT")]
        public byte IsQCDone { get; set; }

        /// <summary>
        /// [PQType] tinyint,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQType", ColumnDataType = "TINYINT")]
        public byte PQType { get; set; }

        /// <summary>
        /// [PQRatio] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "PQRatio", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRatio { get; set; }

        /// <summary>
        /// [QCReachQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "QCReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QCReachQty { get; set; }

        /// <summary>
        /// [QCReachFloatQty] numeric(28, 8),not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "QCReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QCReachFloatQty { get; set; }

        /// <summary>
        /// [IsStop] tinyint,not null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "IsStop", ColumnDataType = "TINYINT")]
        public byte IsStop { get; set; }

        /// <summary>
        /// [StopReason] nvarchar(400),null
        /// </summary>
        [ColumnMapperAttribute(ColumnName = "StopReason", ColumnDataType = "NVARCHAR(400)")]
        public string StopReason { get; set; }
    }
}
