/*
 * Holds one detail row of a subcontracted processing bill as a plain data object, which the
 * JalviTec.ORM layer maps onto the Bill_SubcontractTaskBill_Product table through the TableMapper
 * and ColumnMapper attributes, one property per column with its SQL type. The class has no logic.
 * Every member is an auto-implemented property with no validation, so the code that fills and
 * saves a row must keep its prices, totals, tax figures, quantities and status flags consistent.
 * Most quantities come in pairs: a plain name such as Qty or ReachQty, and a counterpart with
 * Float in its name, with FloatUID and FloatUnitRate stored beside them. Nothing here converts
 * between the two members of a pair, so callers must set both. The Serializable attribute lets
 * instances pass through serializers that require it.
 */
using System;
using JalviTec.ORM;



namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 加工外发明细
    /// </summary>
    [TableMapper("Bill_SubcontractTaskBill_Product", "")]
    [Serializable]
    public class Bill_SubcontractTaskBill_Product
    {
        /// <summary>
        /// The constructor does nothing, so a new instance starts at CLR defaults. Numeric and byte
        /// properties are 0, flags are false, and the string columns Remarks, GoodsNumber,
        /// PriceSource and StopReason are null. StartDate and EndDate hold DateTime.MinValue. Any
        /// property a caller leaves unset is saved with these defaults. A public parameterless
        /// constructor also lets generic code, such as an ORM materializer or a serializer, create
        /// an instance first and then fill its properties.
        /// </summary>
        public Bill_SubcontractTaskBill_Product()
        { 
        }
        /// <summary>
        /// 加工外发表头ID
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberID", ColumnDataType = "INT")]
        public long BillNumberID
        {
            // Only ID carries IsPrimaryKey, so this value does not identify a row on its own.
            // Several detail rows can hold the same BillNumberID, and grouping rows by it is the
            // caller's job.
            get;
            // The setter accepts any value without checks. A row that never has it assigned keeps
            // 0 and is saved that way.
            set;
        }

        
        /// <summary>
        ///19
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType
        {
            // The value is a plain int with no enum or range check here, so the class cannot tell
            // a valid bill type from any other number. The code that creates the row must assign
            // whatever type the rest of the program filters on.
            get;
            // Nothing ties this value to FromBillType, which is a separate column. Copying a row
            // does not update either one automatically.
            set;
        }

        /// <summary>
        /// 记录ID,标识列
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT",IsPrimaryKey=true,IsIdentity=true)]
        public long ID
        {
            // This is the only property marked both IsPrimaryKey and IsIdentity. It is therefore
            // the single key column, and as an identity column its value is produced by the
            // database when a row is inserted, not chosen by the caller.
            get;
            // A freshly constructed instance holds 0 here until a key is assigned, for example
            // when a row is loaded from the table. Other rows should not use an unsaved instance's
            // ID as a link.
            set;
        }

        /// <summary>
        /// 编码
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID
        {
            // SID is an independent INT column. The class neither enforces uniqueness nor relates
            // it to ID, so two rows can carry the same SID.
            get;
            // An unassigned SID stays 0, like the other INT-mapped identifiers in this class.
            set;
        }

        /// <summary>
        /// 商品DID
        /// </summary>
        [ColumnMapper(ColumnName = "DealBID", ColumnDataType = "INT")]
        public int DealBID
        {
            // DealBID is stored as given. Nothing here checks that it matches PID, so keeping the
            // two identifiers in agreement is up to the caller.
            get;
            // No lookup happens on assignment. A value that refers to nothing elsewhere is stored
            // without complaint.
            set;
        }

        /// <summary>
        /// 加工商品ID
        /// </summary>
        [ColumnMapper(ColumnName = "PID", ColumnDataType = "INT")]
        public int PID { get; set; }

        /// <summary>
        /// 作业工序代码
        /// </summary>
        [ColumnMapper(ColumnName = "ItemID", ColumnDataType = "INT")]
        public int ItemID
        {
            // ItemID is an INT column held as a plain int. The class does not relate it to
            // SubcontractType, TaskTime or GoodsNumber, which are set independently.
            get;
            // A row saved without setting this keeps 0.
            set;
        }

        /// <summary>
        /// 审批数量
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Qty
        {
            // The column is NUMERIC(28,8): up to 28 digits in total, 8 of them after the decimal
            // point. A quantity such as 12.5 fits exactly. A value such as 0.123456789 has nine
            // fractional digits, more than the column's scale of 8 can keep. The same precision
            // applies to every other NUMERIC(28,8) quantity, price and amount in this class.
            get;
            // The setter has no guard, so negative or zero quantities are accepted. Assigning Qty
            // does not change FloatQty, ReachQty, MaterialQty or any other quantity, so each must
            // be written explicitly.
            set;
        }

        /// <summary>
        ///  计量单位ID
        /// </summary>
        [ColumnMapper(ColumnName = "UID", ColumnDataType = "INT")]
        public int UID
        {
            // UID and FloatUID are separate INT columns. IsBaseUnitID is a separate flag that this
            // class never compares with either of them.
            get;
            // Changing the unit here does not rescale Qty, FloatQty or FloatUnitRate. A caller
            // that switches units must restate the quantities itself.
            set;
        }

        /// <summary>
        /// 加工单价(公式)
        /// </summary>
        [ColumnMapper(ColumnName = "Price", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Price
        {
            // Price is an independent stored figure. Setting it leaves NPrice, TaxPrice and
            // NTaxPrice as they were, so every price variant a row needs has to be assigned
            // separately.
            get;
            // No rounding or sign check is applied on assignment. The stored value is limited only
            // by the NUMERIC(28,8) precision of its column.
            set;
        }

        /// <summary>
        /// 未税单价(公式) 
        /// </summary>
        [ColumnMapper(ColumnName = "NPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NPrice { get; set; }


        /// <summary>
        /// 加工总额(公式)
        /// </summary>
        [ColumnMapper(ColumnName = "Total", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Total
        {
            // The class does not derive Total. For example, after setting Qty to 10 and Price to
            // 2.5, Total still reads its last assigned value (0 on a new instance) until the
            // caller stores the product of 25 itself. NTotal, TaxMoney, NTaxMoney, TaxTotal and
            // NTaxTotal work the same way, each holding only what was written to it.
            get;
            // Because nothing recalculates on assignment, changing Qty, Price or Tax after Total
            // was set leaves the stored Total out of step with them. The caller must recompute and
            // reassign all the dependent amounts together.
            set;
        }



        /// <summary>
        /// 未税金额(公式)
        /// </summary>
        [ColumnMapper(ColumnName = "NTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotal { get; set; }


        /// <summary>
        ///  税率(0.17即是17%)
        /// </summary>
        [ColumnMapper(ColumnName = "Tax", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Tax { get; set; }


        /// <summary>
        ///  含税单价
        /// </summary>
        [ColumnMapper(ColumnName = "TaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 未含税单价
        /// </summary>
        [ColumnMapper(ColumnName = "NTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxPrice { get; set; }

        /// <summary>
        ///  税额
        /// </summary>
        [ColumnMapper(ColumnName = "TaxMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 未税税额
        /// </summary>
        [ColumnMapper(ColumnName = "NTaxMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 含税总额
        /// </summary>
        [ColumnMapper(ColumnName = "TaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 未含税总额
        /// </summary>
        [ColumnMapper(ColumnName = "NTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 约定开工日期
        /// </summary>
        [ColumnMapper(ColumnName = "StartDate", ColumnDataType = "DATETIME")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 约定结束日期
        /// </summary>
        [ColumnMapper(ColumnName = "EndDate", ColumnDataType = "DATETIME")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)")]
        public string Remarks { get; set; }


        /// <summary>
        /// 来源单据单号ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberId", ColumnDataType = "INT")]
        public int FromBillNumberId { get; set; }

        
        /// <summary>
        /// 来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT")]
        public int FromBillType { get; set; }

        /// <summary>
        /// 生产订单表身ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT")]
        public int FromBillID { get; set; }

        /// <summary>
        /// 接收数量
        /// </summary>
        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachQty { get; set; }


        /// <summary>
        /// 接收关联
        /// </summary>
        [ColumnMapper(ColumnName = "IsReceive", ColumnDataType = "BIT")]
        public bool IsReceive { get; set; }

        /// <summary>
        /// 否是基本单位对应
        /// </summary>
        [ColumnMapper(ColumnName = "IsBaseUnitID", ColumnDataType = "BIT")]
        public bool IsBaseUnitID { get; set; }


        /// <summary>
        /// 浮动单位ID
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT")]
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动值
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatQty { get; set; }


        /// <summary>
        /// 接收数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        ///客户变更标识
        /// </summary>
        [ColumnMapper(ColumnName = "ClientBID", ColumnDataType = "INT")]
        public int ClientBID { get; set; }

        /// <summary>
        /// 标识属性
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }

        /// <summary>
        /// 关联父商品ID
        /// </summary>
        [ColumnMapper(ColumnName = "RelativeProductRowID", ColumnDataType = "INT")]
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 接收关联
        /// </summary>
        [ColumnMapper(ColumnName = "IsReceiveRefer", ColumnDataType = "BIT")]
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 发料关联
        /// </summary>
        [ColumnMapper(ColumnName = "IsMaterialRefer", ColumnDataType = "BIT")]
        public bool IsMaterialRefer { get; set; }

        /// <summary>
        /// 退料关联
        /// </summary>
        [ColumnMapper(ColumnName = "IsMaterialBackRefer", ColumnDataType = "BIT")]
        public bool IsMaterialBackRefer { get; set; }

        /// <summary>
        /// 发料数量
        /// </summary>
        [ColumnMapper(ColumnName = "MaterialQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialQty { get; set; }


        /// <summary>
        /// 退料数量
        /// </summary>
        [ColumnMapper(ColumnName = "MaterialBackQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialBackQty { get; set; }

        /// <summary>
        /// 发料数量（字段）
        /// </summary>
        [ColumnMapper(ColumnName = "MaterialFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialFloatQty { get; set; }

        /// <summary>
        /// 退料数量（字段）
        /// </summary>
        [ColumnMapper(ColumnName = "MaterialBackFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MaterialBackFloatQty { get; set; }

        /// <summary>
        /// 作业工时
        /// </summary>
        [ColumnMapper(ColumnName = "TaskTime", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaskTime { get; set; }


        /// <summary>
        ///加工工序委外类型	 0为重点 1为非重点
        /// </summary>
        [ColumnMapper(ColumnName = "SubcontractType", ColumnDataType = "INT")]
        public int SubcontractType { get; set; }

        /// <summary>
        ///编码(工序改
        /// </summary>
        [ColumnMapper(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(400)")]
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "QPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QPQty { get; set; }

        /// <summary>
        /// 合格数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "QPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QPFloatQty { get; set; }

        /// <summary>
        /// 返工数量 更改待返工数量/已返工数量
        /// </summary>
        [ColumnMapper(ColumnName = "DPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DPQty { get; set; }

        /// <summary>
        /// 返工数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "DPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DPFloatQty { get; set; }

        /// <summary>
        /// 报废数量
        /// </summary>
        [ColumnMapper(ColumnName = "TrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashQty { get; set; }

        /// <summary>
        /// 报废数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "TrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashFloatQty { get; set; }

        /// <summary>
        /// 取价源 等其他说明
        /// </summary>
        [ColumnMapper(ColumnName = "PriceSource", ColumnDataType = "NVARCHAR(200)")]
        public string PriceSource { get; set; }

        /// <summary>
        /// 返工合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "BackQPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackQPQty { get; set; }

        /// <summary>
        /// 返工合格数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "BackQPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackQPFloatQty { get; set; }

        /// <summary>
        /// 返工返工数量
        /// </summary>
        [ColumnMapper(ColumnName = "BackDPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackDPQty { get; set; }

        /// <summary>
        /// 返工返工数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "BackDPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackDPFloatQty { get; set; }

        /// <summary>
        /// 返工报废数量
        /// </summary>
        [ColumnMapper(ColumnName = "BackTrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackTrashQty { get; set; }

        /// <summary>
        /// 返工报废数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "BackTrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackTrashFloatQty { get; set; }

        /// <summary>
        /// 待重做返工数量
        /// </summary>
        [ColumnMapper(ColumnName = "RedoDPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoDPQty { get; set; }

        /// <summary>
        /// 待重做返工数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "RedoDPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoDPFloatQty { get; set; }

        /// <summary>
        /// 待重做报废数量
        /// </summary>
        [ColumnMapper(ColumnName = "RedoTrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoTrashQty { get; set; }

        /// <summary>
        /// 待重做报废数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "RedoTrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal RedoTrashFloatQty { get; set; }

        /// <summary>
        /// 完工类型：0·待完工1·已完工
        /// </summary>
        [ColumnMapper(ColumnName = "FinishType", ColumnDataType = "TINYINT")]
        public byte FinishType { get; set; }

        /// <summary>
        /// 在库报废数量
        /// </summary>
        [ColumnMapper(ColumnName = "TrashInStockQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashInStockQty { get; set; }

        /// <summary>
        ///在库报废数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "TrashInStockFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TrashInStockFloatQty { get; set; }

        /// <summary>
        /// 在库数量
        /// </summary>
        [ColumnMapper(ColumnName = "InStockQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InStockQty { get; set; }

        /// <summary>
        /// 在库数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "InStockFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InStockFloatQty { get; set; }

        /// <summary>
        /// 未做返工的总数量
        /// </summary>
        [ColumnMapper(ColumnName = "UndoneDPQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneDPQty { get; set; }

        /// <summary>
        /// 未做返工的总数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "UndoneDPFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneDPFloatQty { get; set; }

        /// <summary>
        /// 未做在库报废的总数量
        /// </summary>
        [ColumnMapper(ColumnName = "UndoneTrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneTrashQty { get; set; }

        /// <summary>
        /// 未做在库报废的总数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "UndoneTrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal UndoneTrashFloatQty { get; set; }

        /// <summary>
        /// 品检检验关联
        /// </summary>
        [ColumnMapper(ColumnName = "IsPQBillRefer", ColumnDataType = "BIT")]
        public bool IsPQBillRefer { get; set; }

        /// <summary>
        ///  检验接收数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachQty { get; set; }

        /// <summary>
        /// 检验接收数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachFloatQty { get; set; }

        /// <summary>
        /// 否是完成PQ
        /// </summary>
        [ColumnMapper(ColumnName = "IsPQDone", ColumnDataType = "TINYINT")]
        public byte IsPQDone { get; set; }

        /// <summary>
        /// PQ检验合格品数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedQty { get; set; }

        /// <summary>
        /// PQ检验合格品数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedFloatQty { get; set; }

        /// <summary>
        /// PQ检验让步数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionQty { get; set; }

        /// <summary>
        /// PQ检验让步数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionFloatQty { get; set; }

        /// <summary>
        /// PQ检验拒绝品数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectQty { get; set; }

        /// <summary>
        /// PQ检验拒绝品数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectFloatQty { get; set; }

        /// <summary>
        /// PQ检验报废数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashQty { get; set; }

        /// <summary>
        /// PQ检验报废数量(单位)
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashFloatQty { get; set; }

        /// <summary>
        /// 是否 QC完成 品检完成
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone", ColumnDataType = "TINYINT")]
        public byte IsQCDone { get; set; }

        /// <summary>
        /// 品检方式(1-Accept,2-Reject,3-None)  1 Accept:合格数量 2 Reject:报废数量 3 None:不产生PQ
        /// </summary>
        [ColumnMapper(ColumnName = "PQType", ColumnDataType = "TINYINT")]
        public byte PQType { get; set; }

        /// <summary>
        /// 报废比例
        /// </summary>
        [ColumnMapper(ColumnName = "PQRatio", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRatio { get; set; }

        /// <summary>
        /// 品检检验报废总数量:PQ接收数量+报废产生数量
        /// </summary>
        [ColumnMapper(ColumnName = "QCReachQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QCReachQty { get; set; }

        /// <summary>
        /// 品检检验接收总数量(单位):PQ接收数量+报废产生数量
        /// </summary>
        [ColumnMapper(ColumnName = "QCReachFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal QCReachFloatQty { get; set; }

        /// <summary>
        /// 是否停工
        /// </summary>
        [ColumnMapper(ColumnName = "IsStop", ColumnDataType = "TINYINT")]
        public byte IsStop { get; set; }

        /// <summary>
        /// 停工原因
        /// </summary>
        [ColumnMapper(ColumnName = "StopReason", ColumnDataType = "NVARCHAR(400)")]
        public string StopReason { get; set; }
    }
}
