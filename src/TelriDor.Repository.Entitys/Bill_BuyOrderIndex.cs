/*
 * Maps one row of the Bill_OrderIndex table, as named in the TableMapper attribute, to a
 * serializable class with one auto-property per column. Each ColumnMapper attribute records the
 * column name and SQL type that the property stands for. The class has no methods, constructor
 * logic or validation, so every value is simply whatever is assigned to it. No rule between
 * columns is kept here: TotalinMoney, for instance, is not recalculated when TotalMoney or
 * Discount change. Value-type properties start at their defaults (0, false, DateTime.MinValue)
 * until set, and string properties start as null.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 表Bill_OrderIndex实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_OrderIndex", "")]
    public class Bill_BuyOrderIndex
    {
        /// <summary>
        /// 编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true)]
        public long BillNumberId { get; set; }

        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "IfMulAccount", ColumnDataType = "BIT")]
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "AID", ColumnDataType = "INT")]
        public int AID { get; set; }
        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "BID", ColumnDataType = "INT")]
        public int BID { get; set; }
        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT")]
        public int EID { get; set; }
        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT")]
        public int KID { get; set; }
        /// <summary>
        /// 多账套处理
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { get; set; }
        /// <summary>
        /// BillDate, like the other DateTime properties here, is a non-nullable value type. A NULL
        /// in the column therefore has no representation, and an unassigned value reads as
        /// DateTime.MinValue.
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME")]
        public DateTime BillDate { get; set; }
        /// <summary>
        /// ReachDate is stored independently of BillDate; nothing in this class orders or compares
        /// the two dates.
        /// </summary>
        [ColumnMapper(ColumnName = "ReachDate", ColumnDataType = "DATETIME")]
        public DateTime ReachDate { get; set; }
        /// <summary>
        /// Billcode is limited by its NVARCHAR(400) column to 400 length units, and this class does
        /// not trim or check the length before a value is stored.
        /// </summary>
        [ColumnMapper(ColumnName = "Billcode", ColumnDataType = "NVARCHAR(400)")]
        public string Billcode { get; set; }
        /// <summary>
        /// Billtype is a plain int with no enumeration attached, so any integer is accepted here.
        /// </summary>
        [ColumnMapper(ColumnName = "Billtype", ColumnDataType = "INT")]
        public int Billtype { get; set; }
        /// <summary>
        /// This class stamps neither CreateDate nor LastUpdateTime automatically; both hold
        /// whatever the caller assigns, or DateTime.MinValue if nothing is assigned.
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME")]
        public DateTime CreateDate { get; set; }
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME")]
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "TotalMoney", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal TotalMoney { get; set; }
        /// <summary>
        /// NUMERIC(28,8) keeps 28 digits, 8 of them after the decimal point, which leaves 20 before
        /// it. For example, 1234.123456789 has nine fractional digits, one more than the column
        /// holds. Every Decimal property in this class uses this same column type.
        /// </summary>
        [ColumnMapper(ColumnName = "NTotalMoney", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal NTotalMoney { get; set; }
        /// <summary>
        /// TotalQty is stored on its own; this class holds no collection of detail rows from which
        /// it could be summed.
        /// </summary>
        [ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal TotalQty { get; set; }
        [ColumnMapper(ColumnName = "Period", ColumnDataType = "INT")]
        public int Period { get; set; }
        /// <summary>
        /// Comment and Explain share the NVARCHAR(600) size with StopReason, the widest text
        /// columns in this class.
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)")]
        public string Comment { get; set; }
        [ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)")]
        public string Explain { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT")]
        public int Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        [ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT")]
        public int Reviser { get; set; }
        /// <summary>
        /// Discount and Tax are independent decimals, and neither is applied to TotalMoney or
        /// TotalinMoney inside this class.
        /// </summary>
        [ColumnMapper(ColumnName = "Discount", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal Discount { get; set; }
        [ColumnMapper(ColumnName = "Tax", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal Tax { get; set; }
        /// <summary>
        /// BillStatus is an int with no enumeration or range check here, so the class accepts any
        /// integer.
        /// </summary>
        [ColumnMapper(ColumnName = "BillStatus", ColumnDataType = "INT")]
        public int BillStatus { get; set; }
        /// <summary>
        /// WayMode, WayBillCode, ArticlesNumber and PackWay are free text of up to 200 length units
        /// each, with no format check in this class.
        /// </summary>
        [ColumnMapper(ColumnName = "WayMode", ColumnDataType = "NVARCHAR(200)")]
        public string WayMode { get; set; }
        [ColumnMapper(ColumnName = "WayBillCode", ColumnDataType = "NVARCHAR(200)")]
        public string WayBillCode { get; set; }
        [ColumnMapper(ColumnName = "ArticlesNumber", ColumnDataType = "NVARCHAR(200)")]
        public string ArticlesNumber { get; set; }
        [ColumnMapper(ColumnName = "PackWay", ColumnDataType = "NVARCHAR(200)")]
        public string PackWay { get; set; }
        [ColumnMapper(ColumnName = "CarrierUnitID", ColumnDataType = "INT")]
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT")]
        public byte IfAudit { get; set; }
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT")]
        public int DID { get; set; }
        /// <summary>
        /// CanAlert, DelayType, DelayDay and DelayDate are separate columns. This class does not
        /// derive DelayDate from BillDate plus DelayDay, and it does not check DelayType, which as
        /// a byte ranges from 0 to 255.
        /// </summary>
        [ColumnMapper(ColumnName = "CanAlert", ColumnDataType = "BIT")]
        public bool CanAlert { get; set; }
        [ColumnMapper(ColumnName = "DelayType", ColumnDataType = "TINYINT")]
        public byte DelayType { get; set; }
        [ColumnMapper(ColumnName = "DelayDay", ColumnDataType = "INT")]
        public int DelayDay { get; set; }
        [ColumnMapper(ColumnName = "DelayDate", ColumnDataType = "DATETIME")]
        public DateTime DelayDate { get; set; }
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "INT")]
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "Deposit", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal Deposit { get; set; }
        /// <summary>
        /// NDeposit sits beside Deposit as a second NUMERIC(28,8) amount, following the same
        /// pattern as TotalMoney and NTotalMoney; no conversion between the two is done here.
        /// </summary>
        [ColumnMapper(ColumnName = "NDeposit", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal NDeposit { get; set; }
        /// <summary>
        /// 币别关联ID
        /// </summary>
        [ColumnMapper(ColumnName = "CID", ColumnDataType = "INT")]
        public int CID { get; set; }
        /// <summary>
        /// Rate keeps 8 fractional digits, so one third can only be held as 0.33333333. No amount
        /// in this class is multiplied by Rate.
        /// </summary>
        [ColumnMapper(ColumnName = "Rate", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal Rate { get; set; }
        /// <summary>
        /// PrePriceNum is a byte, so values above 255 cannot be assigned to it.
        /// </summary>
        [ColumnMapper(ColumnName = "PrePriceNum", ColumnDataType = "TINYINT")]
        public byte PrePriceNum { get; set; }
        /// <summary>
        /// 经办人
        /// </summary>
        [ColumnMapper(ColumnName = "DealBID", ColumnDataType = "INT")]
        public int DealBID { get; set; }
        /// <summary>
        /// (单据金额-折扣)
        /// </summary>
        [ColumnMapper(ColumnName = "TotalinMoney", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal TotalinMoney { get; set; }
        /// <summary>
        /// NTotalinMoney pairs with TotalinMoney in the same way, and neither is recalculated from
        /// the totals above.
        /// </summary>
        [ColumnMapper(ColumnName = "NTotalinMoney", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal NTotalinMoney { get; set; }
        /// <summary>
        /// 0未终止、１已终止
        /// </summary>
        [ColumnMapper(ColumnName = "IsStop", ColumnDataType = "BIT")]
        public bool IsStop { get; set; }
        /// <summary>
        /// StopReason is independent of IsStop: setting IsStop back to false leaves the text
        /// unchanged.
        /// </summary>
        [ColumnMapper(ColumnName = "StopReason", ColumnDataType = "NVARCHAR(600)")]
        public string StopReason { get; set; }
        /// <summary>
        /// 是否生成出货通知单
        /// </summary>
        [ColumnMapper(ColumnName = "IsGoodsBillRefer", ColumnDataType = "BIT")]
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 是否生成请款单
        /// </summary>
        [ColumnMapper(ColumnName = "IsMoneyBillRefer", ColumnDataType = "BIT")]
        public bool IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 是否完结
        /// </summary>
        [ColumnMapper(ColumnName = "IsDone", ColumnDataType = "BIT")]
        public bool IsDone { get; set; }
        /// <summary>
        /// BillTime is a separate DateTime from BillDate; nothing here combines or compares the
        /// two.
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME")]
        public DateTime BillTime { get; set; }
        [ColumnMapper(ColumnName = "VIPID", ColumnDataType = "INT")]
        public int VIPID { get; set; }
        /// <summary>
        /// 终止保存日期变更消息提示
        /// </summary>
        [ColumnMapper(ColumnName = "IsStopAlarm", ColumnDataType = "BIT")]
        public bool IsStopAlarm { get; set; }
        /// <summary>
        /// 单据导入类型
        /// 
        /// 客户交期确认：34,监视任务：33
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT")]
        public int ImportType { get; set; }
        /// <summary>
        /// The Is...Refer and Is...Done flags below are independent bools. This class keeps no Done
        /// flag consistent with its matching Refer flag, so setting one leaves the others
        /// unchanged.
        /// </summary>
        [ColumnMapper(ColumnName = "IsAllotBillRefer", ColumnDataType = "BIT")]
        public bool IsAllotBillRefer { get; set; }
        [ColumnMapper(ColumnName = "IsAllotDone", ColumnDataType = "BIT")]
        public bool IsAllotDone { get; set; }
        [ColumnMapper(ColumnName = "IsBuyOrderRefer", ColumnDataType = "BIT")]
        public bool IsBuyOrderRefer { get; set; }
        [ColumnMapper(ColumnName = "IsBuyOrderDone", ColumnDataType = "BIT")]
        public bool IsBuyOrderDone { get; set; }
        [ColumnMapper(ColumnName = "IsSelfMadeDone", ColumnDataType = "BIT")]
        public bool IsSelfMadeDone { get; set; }
        [ColumnMapper(ColumnName = "IsSubcontractDone", ColumnDataType = "BIT")]
        public bool IsSubcontractDone { get; set; }
        [ColumnMapper(ColumnName = "IsSelfMadeTaskRefer", ColumnDataType = "BIT")]
        public bool IsSelfMadeTaskRefer { get; set; }
        [ColumnMapper(ColumnName = "IsSubcontractTaskRefer", ColumnDataType = "BIT")]
        public bool IsSubcontractTaskRefer { get; set; }
        [ColumnMapper(ColumnName = "IsMRPRefer", ColumnDataType = "BIT")]
        public bool IsMRPRefer { get; set; }
        [ColumnMapper(ColumnName = "IsBuyBillRefer", ColumnDataType = "BIT")]
        public bool IsBuyBillRefer { get; set; }
        [ColumnMapper(ColumnName = "IsBuyDone", ColumnDataType = "BIT")]
        public bool IsBuyDone { get; set; }
        /// <summary>
        /// 外购单生成入库单, 0:尚未处理; -1:已生成; 1:省略不生成
        /// </summary>
        [ColumnMapper(ColumnName = "IsRequest", ColumnDataType = "TINYINT")]
        public byte IsRequest { get; set; }
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "TotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal TotalFee { get; set; }
        /// <summary>
        /// NTotalFee, like the other N-prefixed amounts, is never derived from its counterpart
        /// inside this class. Each amount keeps whatever value was last assigned.
        /// </summary>
        [ColumnMapper(ColumnName = "NTotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal NTotalFee { get; set; }
        /// <summary>
        /// 外币换算
        /// </summary>
        [ColumnMapper(ColumnName = "PreferenceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal PreferenceMoney { get; set; }
        /// <summary>
        /// NPreferenceMoney is stored with the same NUMERIC(28,8) precision as PreferenceMoney, so
        /// both keep at most 8 fractional digits.
        /// </summary>
        [ColumnMapper(ColumnName = "NPreferenceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public Decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 是否根据Bill_ShopOrder_CombineLink表中的单据聚合生成
        /// </summary>
        [ColumnMapper(ColumnName = "IsCombineGenerated", ColumnDataType = "BIT")]
        public bool IsCombineGenerated { get; set; }
        /// <summary>
        /// 商店订单多方案聚合值，若符合则与IsCombineGenerated一起更新
        /// </summary>
        [ColumnMapper(ColumnName = "CombineType", ColumnDataType = "NVARCHAR(100)")]
        public string CombineType { get; set; }
        /// <summary>
        /// 是否存在档案附件
        /// </summary>
        [ColumnMapper(ColumnName = "WithFile", ColumnDataType = "BIT")]
        public bool WithFile { get; set; }
        /// <summary>
        /// 付款方式
        /// </summary>
        [ColumnMapper(ColumnName = "FeePayType", ColumnDataType = "INT")]
        public int FeePayType { get; set; }
        /// <summary>
        /// 是否首件检验0系统生成未签收；1-已经签收
        /// </summary>
        [ColumnMapper(ColumnName = "IsPQDone", ColumnDataType = "INT")]
        public int IsPQDone { get; set; }
        /// <summary>
        /// 是否进料检验：0系统生成未签收；1-已经签收
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone", ColumnDataType = "INT")]
        public int IsQCDone { get; set; }
        /// <summary>
        /// 是否已经生成只是首件检验单：0-未生成；1-已生成
        /// </summary>
        [ColumnMapper(ColumnName = "IsPQBillRefer", ColumnDataType = "INT")]
        public int IsPQBillRefer { get; set; }
        /// <summary>
        /// 是否已经生成只是进料检验单：0-未生成；1-已生成
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCBillRefer", ColumnDataType = "INT")]
        public int IsQCBillRefer { get; set; }
        /// <summary>
        /// 充许撤销审核的类型：0—不充许；1-允许撤销缺料情况下的审核；2-允许撤销充足情况下的审核
        /// </summary>
        [ColumnMapper(ColumnName = "CancelAuditType", ColumnDataType = "INT")]
        public int CancelAuditType { get; set; }



    }

}
