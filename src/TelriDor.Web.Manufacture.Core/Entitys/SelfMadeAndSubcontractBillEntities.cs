/*
 * Declares plain data shapes, with no logic, for self-made and subcontract stock bills. Most bills
 * pair a header ("index") class with a detail-row class. The classes are tagged with TableMapper
 * table names, ColumnMapper key flags and IgnoreColumn from JalviTec.ORM. Loss and overflow bills
 * get their header fields by inheriting a shared stock index and add only a typed Details list.
 * Stock-check rows also carry two serial lists whose entries hold BillNumberID and BillDetailID
 * values of the same Int64 type as the header and row IDs. The only work done at run time is the
 * DateTime.Now defaults set at construction; every list property starts null, so callers must
 * assign lists before iterating them.
 */
using System;
using System.Collections.Generic;
using TelriDor;
using JalviTec.ORM;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Entitys
{
    /// <summary>
    /// 自制报溢单
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SelfMadeOverFlowBill")]
    public class Bill_SelfMadeOverFlowBillDetail_Entity : IEntity
    {
        /// <summary>
        /// Explicit empty parameterless constructor. It adds nothing beyond what C# would supply,
        /// so every property starts at its type default: 0 for numbers, false for bools and null
        /// for strings and the nullable Price.
        /// </summary>
        public Bill_SelfMadeOverFlowBillDetail_Entity()
        {

        }

        /// <summary>
        /// BillNumberID matches, in name and Int64 type, the identity key of
        /// Bill_SelfMadeStockIndex_Entity. BillType beside it is a plain int with no range enforced
        /// here.
        /// </summary>
        public Int64 BillNumberID { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// ID is Int64 and carries no ColumnMapper attribute in this class. Only the index classes
        /// in this file mark their BillNumberID as primary key and identity.
        /// </summary>
        public Int64 ID { get; set; }
        public int SID { get; set; }
        public int PID { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// WID is the single warehouse field on self-made rows. The subcontract loss and overflow
        /// rows hold BID and DealBID in this position instead.
        /// </summary>
        public int WID { get; set; }
        public String GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate and ValidDate are strings, not DateTime. Any text, including an empty string
        /// or null, passes through this class unchecked.
        /// </summary>
        public String ProduceDate { get; set; }
        public String ValidDate { get; set; }
        /// <summary>
        /// Qty, MQty and MUnitRate are independent settable decimals, and nothing in this class
        /// derives one from another. A caller that changes a quantity or rate must update the
        /// related values itself.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public int UID { get; set; }
        public int MUID { get; set; }
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// Price is nullable while Total is not. A row can therefore have no price (null) and still
        /// report a Total of 0 by default.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// FloatQty, FloatUID, FloatUnitRate and FloatUnitMsg form a further unit set beside the
        /// base UID and the MUID/MUnitRate pair. None of the three sets is kept in step with the
        /// others here.
        /// </summary>
        public decimal FloatQty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public bool IsBaseUnitID { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// Serial is a single string per row. IfSerial, SerialCount and SerialLength are plain
        /// ints, and no rule here ties them to the content or length of Serial.
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public int IfSerial { get; set; }
        public int SerialCount { get; set; }
        public int SerialLength { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public bool IsService { get; set; }
        /// <summary>
        /// Draft and RedWord are ints on detail rows, while the header's Draft is a bool. Code
        /// copying one to the other must convert between them.
        /// </summary>
        public int Draft { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// __RowIndex and Fullname are tagged IgnoreColumn, like the other in-memory extras in this
        /// file such as the Details lists and TenantId.
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex { get; set; }
        [IgnoreColumn]
        public string Fullname { get; set; }
    }

    /// <summary>
    /// Self-made overflow header. It inherits every header field from
    /// Bill_SelfMadeStockIndex_Entity and declares no TableMapper of its own; it adds only the
    /// typed Details list, which starts null.
    /// </summary>
    public class Bill_SelfMadeOverFlowBill_Entity : Bill_SelfMadeStockIndex_Entity
    {
        /// <summary>
        /// 明细
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeOverFlowBillDetail_Entity> Details { get; set; }
    }

    /// <summary>
    /// 自制公共索引对应实体
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SelfMadeStockIndex")]
    public class Bill_SelfMadeStockIndex_Entity : IBillIndexEntity, ISTypeIDModel
    {
        /// <summary>
        /// 编号ID
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据唯一编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 录入时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Field initializers run before this empty body, so a new header already holds
        /// creation-time values. For example, an object built at 09:30 has BillDate, BillTime and
        /// CreateDate all near 09:30. Each initializer calls DateTime.Now separately, so the three
        /// can differ by a few ticks.
        /// </summary>
        public Bill_SelfMadeStockIndex_Entity()
        {

        }
        /// <summary>
        /// 所属站点号
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 部门数据库编号
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 员工数据库编号
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 入库仓库数据库编号
        /// </summary>
        public int WInID { get; set; }
        /// <summary>
        /// 出库仓库数据库编号
        /// </summary>
        public int WOutID { get; set; }
        /// <summary>
        /// OtherInOutType is a plain int with no range check. Explain and Comment are free text
        /// with no length limit enforced here.
        /// </summary>
        public int OtherInOutType { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// ImportType is an int flag with no allowed range defined in this class.
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// PostTime is nullable and stays null until assigned, unlike the three DateTime fields
        /// above that default to the creation time. Poster stays 0 until set.
        /// </summary>
        public int Poster { get; set; }
        public DateTime? PostTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// Draft is a bool on this header but an int on the detail rows. TotalQty and TotalMoney
        /// are stored values; nothing here sums them from a Details list.
        /// </summary>
        public bool Draft { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 已打印次数
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// UserDefineIndex, UserDefineDetail, TenantId and CurrentEID are all tagged IgnoreColumn
        /// and start as null or 0. Whatever builds the header must fill them when they are needed.
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        [IgnoreColumn]
        public int TenantId { get; set; }
        [IgnoreColumn]
        public int CurrentEID { get; set; }
    }



    /// <summary>
    /// 自制工序汇报单
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SelfMadeTicketBill")]
    public class Bill_SelfMadeTicketDetail_Entity : IEntity
    {
        /// <summary>
        /// Process-report row. Unlike the other detail classes here, it marks ID as primary key and
        /// identity, and types ID as int rather than Int64. It also has no Price or Total; pay is
        /// held in the salary fields below.
        /// </summary>
        public Bill_SelfMadeTicketDetail_Entity()
        {

        }
        /// <summary>
        /// 编号ID
        /// </summary>
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 数据库ID
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        /// <summary>
        /// 所属站点号
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 生产单号
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 生产单工艺数据库ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 仓库数据库ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 员工数据库ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 工序
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        /// 存货数据库ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 工作组数据库ID
        /// </summary>
        public int WorkGroupID { get; set; }
        /// <summary>
        /// 生产编码
        /// </summary>
        public String GoodsNumber { get; set; }
        //汇报数量
        public decimal Qty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 让步接收数量
        /// </summary>
        public decimal ConcessionQty { get; set; }
        /// <summary>
        /// 返工数量
        /// </summary>
        public decimal ReportQty { get; set; }
        /// <summary>
        /// MQty, MQualifiedQty, MConcessionQty and MReportQty mirror the four quantities above. No
        /// code here converts between them through MUnitRate, so each pair must be kept consistent
        /// by the caller.
        /// </summary>
        public decimal MQty { get; set; }
        public decimal MQualifiedQty { get; set; }
        public decimal MConcessionQty { get; set; }
        public decimal MReportQty { get; set; }
        /// <summary>
        /// 工价
        /// </summary>
        public decimal Salary { get; set; }
        /// <summary>
        /// MSalary sits beside Salary. SumSalary, SumSalaryNum and SumSalaryHor below are stored as
        /// given; this class does not compute them from Salary, ReportHour or Qty.
        /// </summary>
        public decimal MSalary { get; set; }

        /// <summary>
        /// 其它工价
        /// </summary>
        public decimal OtherSalary { get; set; }

        /// <summary>
        /// 合计工价按数量用
        /// </summary>
        public decimal SumSalaryNum { get; set; }

        /// <summary>
        /// 工时
        /// </summary>
        public decimal ReportHour { get; set; }

        /// <summary>
        /// 合计工价
        /// </summary>
        public decimal SumSalary { get; set; }

        /// <summary>
        /// 挑写工价
        /// </summary>
        public decimal SalaryHor { get; set; }

        /// <summary>
        /// 合计挑写工价
        /// </summary>
        public decimal SumSalaryHor { get; set; }
        /// <summary>
        /// 计量单位数据库ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 计量单位数据库ID系数
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 是否以基本计量单位输入
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }
        //计价方式
        public int PricingType { get; set; }
        /// <summary>
        /// FromBillNumberID below is long, which matches the Int64 BillNumberID keys, while
        /// FromBillID and FromMultiHandOverID are int. The source-link fields stay 0 when a row has
        /// no source bill set.
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 来源订单单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源订单数据ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBilltype { get; set; }
        /// <summary>
        /// 来源交接班ID
        /// </summary>
        public int FromMultiHandOverID { get; set; }
        //工艺报工类型
        public int ReportType { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int __RowIndex { get; set; }
        //全名
        [IgnoreColumn]
        public string FullName { get; set; }
    }



    /// <summary>
    /// 自制工序汇报单
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SelfMadeTicketIndex")]
    public class Bill_SelfMadeTicketIndex_Entity : IBillIndexEntity, ISTypeIDModel
    {
        /// <summary>
        /// 编号ID
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据唯一编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 录入时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Same pattern as the stock index: BillDate, BillTime and CreateDate are filled from
        /// DateTime.Now by their initializers before this empty constructor runs.
        /// </summary>
        public Bill_SelfMadeTicketIndex_Entity() { }
        /// <summary>
        /// 所属站点号
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 部门数据库ID
        /// </summary>
        public int DID { get; set; }
        // <summary>
        /// 员工数据库ID
        /// </summary>
        public int EID { get; set; }
        // <summary>
        /// 是否让步接收汇报
        /// </summary>
        public int IfConcessionReport { get; set; }



        /// <summary>
        /// Explain and Comment have no summary and no length limit enforced here.
        /// </summary>
        public string Explain { get; set; }



        public string Comment { get; set; }
        /// <summary>
        /// AuditTime is nullable and remains null until set, and Auditor stays 0 until then.
        /// IfAudit is an int rather than a bool.
        /// </summary>
        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        public DateTime? AuditTime { get; set; }


        /// <summary>
        /// ImportType is a plain int here too, with no range check.
        /// </summary>
        public int ImportType { get; set; }
        // <summary>
        /// 制单人数据库ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人数据库ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// WithFile is a bool on this header, while the stock-check index types its WithFile as
        /// int.
        /// </summary>
        public bool WithFile { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SelfMadeTicketDetail_Entity> Details { get; set; }

        /// <summary>
        /// The user-defined index and detail data below are IgnoreColumn extras that start null.
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        [IgnoreColumn]
        public int TenantId { get; set; }
        /// <summary>
        /// CurrentEID, IfAuditTrue and SalarySum are IgnoreColumn extras. SalarySum is a nullable
        /// decimal, so null and 0 are distinct values that readers must both handle.
        /// </summary>
        [IgnoreColumn]
        public int CurrentEID { get; set; }
        //是否审核过
        [IgnoreColumn]
        public int IfAuditTrue { get; set; }
        [IgnoreColumn]
        public decimal? SalarySum { get; set; }
        /// <summary>
        /// 是否存在审核流程
        /// </summary>
        public bool IfExistAuditProcess { get; set; }
    }


    /// <summary>
    /// 分包加工费单
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractShareFeeIndex")]
    public class Bill_SubcontractFeeBillIndex_Entity : IBillIndexEntity, ISTypeIDModel
    { 
        /// <summary>
        /// 编号ID
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据唯一编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 录入时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// Subcontract fee header. Note that the class maps to the table
        /// Bill_SubcontractShareFeeIndex, and its Details element type maps to
        /// Bill_Subcontract_ProcessingFeeBill.
        /// </summary>
        public Bill_SubcontractFeeBillIndex_Entity()
        {

        }

        /// <summary>
        /// BID and DealBID appear together here as on the other subcontract headers. SID, DID, CID
        /// and EID are plain ints, 0 when unset.
        /// </summary>
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int SID { get; set; }
        public int DID { get; set; }
        public int CID { get; set; }
        /// <summary>
        /// Rate is a plain decimal with no range check, so 0 or negative values are accepted. No
        /// amount field in this class is computed from it.
        /// </summary>
        public decimal Rate { get; set; }
        public int EID { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// TotalQty合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// IfAudit
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// ImportType
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// Maker
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// Reviser
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// LastUpdateTime
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// CheckTime and Posttime are nullable, like LastUpdateTime. Note that the casing of
        /// Posttime differs from PostTime on the stock indexes, and property names in C# reflection
        /// are case-sensitive.
        /// </summary>
        public DateTime? CheckTime { get; set; }
        public DateTime? Posttime { get; set; }
        public int Poster { get; set; }
        /// <summary>
        /// Boolean is the same type as bool, so Draft behaves as on the other headers.
        /// </summary>
        public Boolean Draft { get; set; }
        /// <summary>
        /// Money fields come in pairs with and without an N prefix (TotalMoney/NTotalMoney,
        /// TotalInMoney/NTotalInMoney and so on). Each is stored separately, and nothing here
        /// derives one from the other.
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// Period is an int, and IfYearBill and IsIni are bools. Each defaults to 0 or false.
        /// </summary>
        public int Period { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public int RedWord { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public int IfMulAccount { get; set; }
        public int AID { get; set; }
        /// <summary>
        /// SettleState, SettleStyle and IfMulAccount are ints with no enumerated range here. AID
        /// beside them has the same name as the account field on the fee rows.
        /// </summary>
        public int SettleState { get; set; }
        public int SettleStyle { get; set; }
        /// <summary>
        /// CompleteTotal and IniCompleteTotal and their N counterparts are independent stored
        /// decimals. A settlement balance is not computed in this class.
        /// </summary>
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int AlertDay { get; set; }
        /// <summary>
        /// IsCheckAccount, Reconciliation, IsRevisedAfterChecked and FinanceReview are separate
        /// flags. Nothing here keeps them consistent with each other or with IfAudit.
        /// </summary>
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public bool IsRevisedAfterChecked { get; set; }
        public bool IsAppended { get; set; }
        public int TeamNo { get; set; }
        public bool FinanceReview { get; set; }
        public int FinancialAuditor { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SubcontractFeeBill_Entity> Details { get; set; }

        /// <summary>
        /// These IgnoreColumn extras start null, as do the Details list above them.
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// IsAllModify and IsCoreDataModify are explicitly initialised to false, which is the same
        /// as an unset bool. Both are IgnoreColumn extras rather than stored fields.
        /// </summary>
        [IgnoreColumn]
        public bool IsAllModify { get; set; } = false;
        [IgnoreColumn]
        public bool IsCoreDataModify { get; set; } = false;
    }

    /// <summary>
    /// 分包费用
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_Subcontract_ProcessingFeeBill")]
    public class Bill_SubcontractFeeBill_Entity : IEntity
    {
        /// <summary>
        /// Fee row, the element type of the fee header's Details list. Its fields start at type
        /// defaults.
        /// </summary>
        public Bill_SubcontractFeeBill_Entity()
        {

        }

        //编号ID
        public Int64 BillNumberID { get; set; }
        //单据类型
        public int BillType { get; set; }

        /// <summary>
        /// ID is Int64 with no ColumnMapper attribute. AID and ACID below are plain ints.
        /// </summary>
        public Int64 ID { get; set; }
        //所属站点号
        public int SID { get; set; }
        //账户ID
        public int AID { get; set; }
        //费用ID
        public int ACID { get; set; }
        /// <summary>
        /// Total/NTotal and ShareFee/NShareFee are independent stored pairs. No share is computed
        /// from Total or from the header's Rate here.
        /// </summary>
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal ShareFee { get; set; }
        public decimal NShareFee { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// FeeType is an int with no allowed values defined in this class.
        /// </summary>
        public int FeeType { get; set; }
        public string Remarks { get; set; }
        //行号
        [IgnoreColumn]
        public int __RowIndex { get; set; }
        //帐户名
        [IgnoreColumn]
        public string AFullName { get; set; }

    }

    /// <summary>
    /// 商品盘点单(数量盘点)
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractStockCheckBill")]
    public class Bill_SubcontractStockCheckBill_Entity : IEntity
    {
        /// <summary>
        /// Counting row for a subcontract stock check. Its Serials and StockSerials lists start
        /// null and are IgnoreColumn extras.
        /// </summary>
        public Bill_SubcontractStockCheckBill_Entity()
        {

        }

        //编号ID
        public Int64 BillNumberID { get; set; }
        //单据类型
        public int BillType { get; set; }

        /// <summary>
        /// ID is Int64, the same type as BillDetailID on both serial entity classes.
        /// </summary>
        public Int64 ID { get; set; }
        //所属站点号
        public int SID { get; set; }
        //生产单号
        public int PID { get; set; }
        //存货编号
        public int ItemID { get; set; }
        /// <summary>
        /// Goods number and dates are strings, so empty or free-form values are not rejected here.
        /// </summary>
        public String GoodsNumber { get; set; }
        public String ProduceDate { get; set; }
        public String ValidDate { get; set; }
        //数量
        public decimal Qty { get; set; }
        /// <summary>
        /// Qty, MQty and FloatQty hold the counted side. StockQty, StockMQty and StockFloatQty
        /// below mirror them on the book side. No difference field exists: counting 98 against a
        /// StockQty of 100 gives -2 only when a caller subtracts.
        /// </summary>
        public decimal MQty { get; set; }
        public decimal FloatQty { get; set; }
        //账面数量
        public decimal StockQty { get; set; }
        public decimal StockMQty { get; set; }
        public decimal StockFloatQty { get; set; }
        /// <summary>
        /// UID is the base unit id. MUID and FloatUID below pair with MUnitRate and FloatUnitRate,
        /// which are stored, not computed.
        /// </summary>
        public int UID { get; set; }
        //辅计量单位数据库ID
        public int MUID { get; set; }
        //浮动辅计量单位数据库ID
        public int FloatUID { get; set; }
        /// <summary>
        /// IsBaseUnitID is a bool flag stored per row.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        //辅计量单位系数
        public decimal MUnitRate { get; set; }
        //浮动辅计量单位系数
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// ShowOrder and Remarks are free per-row values with no ordering rule enforced here.
        /// </summary>
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// GoodsCostOrder and GoodsCostPrice are stored as given; no cost is computed in this
        /// class.
        /// </summary>
        public int GoodsCostOrder { get; set; }
        public decimal GoodsCostPrice { get; set; }
        //盘点序列号
        [IgnoreColumn]
        public List<Bill_SubcontractStockCheckBillSerial_Entity> Serials { get; set; }
        //库存序列号明细
        [IgnoreColumn]
        public List<Bill_SubcontractStockCheckBillStockSerial_Entity> StockSerials { get; set; }
    }

    /// <summary>
    /// 商品盘点单索引
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractStockCheckIndex")]
    public class Bill_SubcontractStockCheckIndex_Entity : IBillIndexEntity, ISTypeIDModel
    {

        /// <summary>
        /// 数据库编号
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据唯一编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 录入时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// Stock-check header; it uses the same DateTime.Now defaults as the other indexes. It has
        /// no DID and no TotalQty, unlike the stock indexes.
        /// </summary>
        public Bill_SubcontractStockCheckIndex_Entity()
        {

        }
        /// <summary>
        /// 所属站点号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 员工数据库编号
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// BID and DealBID sit here as on the other subcontract headers, with no summary.
        /// </summary>
        public int BID { get; set; }
        public int DealBID { get; set; }
        /// <summary>
        /// Explain and Comment are free text.
        /// </summary>
        public string Explain { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 开票类型
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// Draft is a bool. IfSerialCheck, IsDone, StockQtyEndDate and WithFile below have types of
        /// bool, int, nullable DateTime and int; StockQtyEndDate stays null until set.
        /// </summary>
        public bool Draft { get; set; }
        //是否序列号盘点
        public bool IfSerialCheck { get; set; }
        //自动生成盘点明细是否已完成
        public int IsDone { get; set; }
        //账存时间点
        public DateTime? StockQtyEndDate { get; set; }
        //相关文件
        public int WithFile { get; set; }
        //每次打开都重算账面    
        [IgnoreColumn]
        public bool IfRefreshStockSerial { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SubcontractStockCheckBill_Entity> Details { get; set; }
        /// <summary>
        /// UserDefineIndex and UserDefineDetail start null and are IgnoreColumn.
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// TenantId and CurrentEID are IgnoreColumn ints, 0 unless assigned.
        /// </summary>
        [IgnoreColumn]
        public int TenantId { get; set; }
        [IgnoreColumn]
        public int CurrentEID { get; set; }
    }

    /// <summary>
    /// Bill_SubcontractStockCheckBill_Serial
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractStockCheckBill_Serial")]
    public class Bill_SubcontractStockCheckBillSerial_Entity : IEntity
    { public Bill_SubcontractStockCheckBillSerial_Entity()
        {

        }
        /// <summary>
        /// ID, BillNumberID and BillDetailID are all Int64, matching the types of the header key
        /// and the counting-row ID. No attribute here enforces the link.
        /// </summary>
        public Int64 ID { get; set; }
        public Int64 BillNumberID { get; set; }
        public Int64 BillDetailID { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// Serial and the two remark strings are stored as given; no format or uniqueness rule is
        /// enforced in this class.
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public String GoodsNumber { get; set; }
        public String ProduceDate { get; set; }
        public String ValidDate { get; set; }
        /// <summary>
        /// ShowOrder orders nothing by itself; it is a stored int.
        /// </summary>
        public int ShowOrder { get; set; }
        //行号
        [IgnoreColumn]
        public int __RowIndex { get; set; }
    }

    /// <summary>
    /// Bill_SubcontractStockCheckBill_StockSerial(库存序列号)
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractStockCheckBill_StockSerial")]
    public class Bill_SubcontractStockCheckBillStockSerial_Entity : IEntity
    {  public Bill_SubcontractStockCheckBillStockSerial_Entity()
        {

        }
        /// <summary>
        /// Same shape as the counted-serial entity but with no __RowIndex. ID, BillNumberID and
        /// BillDetailID are Int64.
        /// </summary>
        public Int64 ID { get; set; }
        public Int64 BillNumberID { get; set; }
        public Int64 BillDetailID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        /// <summary>
        /// ItemID, GoodsNumber and the date strings are stored per serial, independent of the
        /// values on the owning row.
        /// </summary>
        public int ItemID { get; set; }
        public String GoodsNumber { get; set; }
        public String ProduceDate { get; set; }
        public String ValidDate { get; set; }
        public int ShowOrder { get; set; }
    }
    /// <summary>
    /// 分包报损单
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractLossBill")]
    public class Bill_SubcontractLossBillDetail_Entity : IEntity
    {
        /// <summary>
        /// Subcontract loss row; its fields start at type defaults.
        /// </summary>
        public Bill_SubcontractLossBillDetail_Entity()
        {

        }

        public Int64 BillNumberID { get; set; }
        public int BillType { get; set; }
        public Int64 ID { get; set; }
        public int SID { get; set; }
        public int PID { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// BID and DealBID replace the self-made WID warehouse field.
        /// </summary>
        public int BID { get; set; }
        public int DealBID { get; set; }
        public String GoodsNumber { get; set; }
        public String ProduceDate { get; set; }
        public String ValidDate { get; set; }
        /// <summary>
        /// Qty, MQty and MUnitRate are independent decimals. Price is nullable and Total is not, as
        /// on the self-made overflow rows.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public int UID { get; set; }
        public int MUID { get; set; }
        public decimal MUnitRate { get; set; }
        public decimal? Price { get; set; }
        public decimal Total { get; set; }
        public decimal FloatQty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public bool IsBaseUnitID { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// SelfMadeType appears on loss rows only; the subcontract overflow rows have no such
        /// field.
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// Serial is one string per row. The serial count and length ints beside it are not checked
        /// against it.
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public int IfSerial { get; set; }
        public int SerialCount { get; set; }
        public int SerialLength { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public bool IsService { get; set; }
        /// <summary>
        /// Draft and RedWord are ints on rows, while the header's Draft is a bool.
        /// </summary>
        public int Draft { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// __RowIndex and Fullname are IgnoreColumn extras.
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex { get; set; }
        [IgnoreColumn]
        public string Fullname { get; set; }
    }

    /// <summary>
    /// Loss header. It inherits all header fields from Bill_SubcontractStockIndex_Entity, declares
    /// no TableMapper of its own, and adds only a Details list that starts null.
    /// </summary>
    public class Bill_SubcontractLossBill_Entity : Bill_SubcontractStockIndex_Entity
    {
        /// <summary>
        /// 明细
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SubcontractLossBillDetail_Entity> Details { get; set; }
    }
    /// <summary>
    /// 分包报溢单
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractOverFlowBill")]
    public class Bill_SubcontractOverFlowBillDetail_Entity : IEntity
    {
        /// <summary>
        /// Subcontract overflow row; its fields start at type defaults.
        /// </summary>
        public Bill_SubcontractOverFlowBillDetail_Entity()
        {

        }

        public Int64 BillNumberID { get; set; }
        public int BillType { get; set; }
        public Int64 ID { get; set; }
        public int SID { get; set; }
        public int PID { get; set; }
        public int ItemID { get; set; }
        /// <summary>
        /// BID and DealBID are stored per row, as on the loss rows.
        /// </summary>
        public int BID { get; set; }
        public int DealBID { get; set; }
        public String GoodsNumber { get; set; }
        public String ProduceDate { get; set; }
        public String ValidDate { get; set; }
        public decimal Qty { get; set; }
        public decimal MQty { get; set; }
        public int UID { get; set; }
        public int MUID { get; set; }
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// Price is nullable while Total is not. Qty and MQty are not derived from each other here.
        /// </summary>
        public decimal? Price { get; set; }
        public decimal Total { get; set; }
        public decimal FloatQty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public bool IsBaseUnitID { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// Serial and its companion ints are stored independently, as on the loss rows.
        /// </summary>
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public int IfSerial { get; set; }
        public int SerialCount { get; set; }
        public int SerialLength { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public bool IsService { get; set; }
        /// <summary>
        /// Draft and RedWord are ints here.
        /// </summary>
        public int Draft { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// __RowIndex and Fullname are IgnoreColumn extras.
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex { get; set; }
        [IgnoreColumn]
        public string Fullname { get; set; }

    }

    /// <summary>
    /// Overflow header. It shares the same base as the loss header, and the two classes differ only
    /// in the element type of Details.
    /// </summary>
    public class Bill_SubcontractOverFlowBill_Entity : Bill_SubcontractStockIndex_Entity
    {
        /// <summary>
        /// 明细
        /// </summary>
        [IgnoreColumn]
        public List<Bill_SubcontractOverFlowBillDetail_Entity> Details { get; set; }
    }



    /// <summary>
    /// 公共索引对应实体
    /// </summary>
    [Serializable()]
    [TableMapper("Bill_SubcontractStockIndex")]
    public class Bill_SubcontractStockIndex_Entity : IBillIndexEntity, ISTypeIDModel
    {
        /// <summary>
        /// 数据库编号
        /// </summary>
        [ColumnMapper(IsPrimaryKey = true, IsIdentity = true)]
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据唯一编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 录入时间
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// Shared subcontract stock header. Its DateTime fields are set from DateTime.Now by their
        /// initializers before this empty body runs.
        /// </summary>
        public Bill_SubcontractStockIndex_Entity()
        {

        }
        /// <summary>
        /// 所属站点号
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 部门数据库编号
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 员工数据库编号
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// BID has no summary. It sits beside DealBID as on the loss and overflow rows.
        /// </summary>
        public int BID { get; set; }
        // <summary>
        /// 客户数据库编号
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// OtherInOutType is a plain int with no range check.
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// Explain and Comment are free text with no limit enforced here.
        /// </summary>
        public string Explain { get; set; }
        public string Comment { get; set; }


        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 开票类型
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// Poster stays 0 and PostTime stays null until they are assigned.
        /// </summary>
        public int Poster { get; set; }

        public DateTime? PostTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// Draft is a bool on this header. TotalQty and TotalMoney are stored and not summed from
        /// Details here.
        /// </summary>
        public bool Draft { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 已打印次数
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// These IgnoreColumn extras start null or 0.
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// TenantId and CurrentEID are IgnoreColumn ints, 0 unless assigned.
        /// </summary>
        [IgnoreColumn]
        public int TenantId { get; set; }
        [IgnoreColumn]
        public int CurrentEID { get; set; }
    }

}
