/*
 * Holds one row of Bill_OrderIndex, the header of an order-type bill: dates, code and type, money
 * totals, audit state, delivery details, and flags recording which later bills have referenced or
 * carried out this one. Money and quantity fields are decimals on NUMERIC(28,8), which keeps 8
 * decimal places, so 12.123456789 would be stored rounded to 8 places. Most totals come in pairs
 * where the N-prefixed one excludes tax, for example TotalMoney and NTotalMoney. DateTime
 * properties cannot be null, so an unset one holds DateTime.MinValue (year 1), earlier than the
 * 1753 floor of a SQL Server DATETIME column.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 单据索引数据表(Bill_Order*)
    /// </summary>
    [Serializable]
    [TableMapper("Bill_OrderIndex", "")]
    public class Bill_OrderIndex
    {
        #region Model
        /// <summary>
        /// BillNumberId is the only property marked IsPrimaryKey and IsIdentity, so it is the row
        /// key, and its value is marked as coming from the table's identity column rather than from
        /// callers. It is a 64-bit long on BIGINT, so keys may pass 2,147,483,647, the Int32 limit.
        /// FromBillNumberID, which refers to a source bill, is declared INT and int, so it can only
        /// hold keys within that Int32 range. A new instance holds 0 here until a key is filled in.
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true)]
        public long BillNumberId { get; set; }

        /// <summary>
        /// IfMulAccount maps a bool to a BIT column, so it is stored as 0 or 1 and is false on a
        /// new instance. Flags in this class do not share one encoding. The bool/BIT flags, such as
        /// IsDone, have two values, while IsRequest is a byte on TINYINT. IsPQDone, IsQCDone,
        /// IsPQBillRefer and IsQCBillRefer are int columns with the four states 0 to 3 listed in
        /// their comments. For those, a plain nonzero test cannot tell partial (2) from full (3),
        /// so they need comparing against the exact value.
        /// </summary>
        [ColumnMapper(ColumnName = "IfMulAccount", ColumnDataType = "BIT")]
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// AID is an int on an INT column with no description. Like every int here, it is 0 on a
        /// new instance, and that cannot be told apart from a stored 0. Every ColumnName in this
        /// class spells its property name exactly, including Billcode and Billtype with lower-case
        /// c and t. This differs from the BillCode and BillType columns used by the SelfMadeProfit
        /// tables, so SQL written by hand against several of these tables must use each table's own
        /// spelling.
        /// </summary>
        [ColumnMapper(ColumnName = "AID", ColumnDataType = "INT")]
        public int AID { get; set; }

        /// <summary>
        /// BID is a column separate from DealBID, which its comment ties to the dealing unit, and
        /// from CarrierUnitID, the carrier. All three are ints that start at 0 and are set on their
        /// own, so one row can carry a different value in each. Code must pick the column it needs
        /// by its full name rather than by the shared BID ending.
        /// </summary>
        [ColumnMapper(ColumnName = "BID", ColumnDataType = "INT")]
        public int BID { get; set; }

        /// <summary>
        /// EID is an INT with no description here. Maker and Reviser, also ints, keep the creator
        /// and the last reviser, so EID is a separate value from both. The BillCode_Seed and
        /// BillCode_Seed_Log tables also have an INT column named EID, so a value can pass between
        /// this row and those tables without type conversion.
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT")]
        public int EID { get; set; }

        /// <summary>
        /// KID, like EID, has an INT column of the same name in the seed and seed-log tables. It
        /// sits next to SID, whose comment names it the branch ID, and SID and DID appear in those
        /// tables too. Bill_SelfMadeProfit_CostPriceConfig instead keeps KIDs as a single
        /// NVARCHAR(MAX) string, so comparing this int with that field needs a conversion between
        /// int and string.
        /// </summary>
        [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT")]
        public int KID { get; set; }
        /// <summary>
        /// 单据分支机构ID
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { get; set; }

        /// <summary>
        /// 订单日期
        /// </summary>
		[ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME")]
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 交货日期
        /// </summary>
		[ColumnMapper(ColumnName = "ReachDate", ColumnDataType = "DATETIME")]
        public DateTime ReachDate { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
		[ColumnMapper(ColumnName = "Billcode", ColumnDataType = "NVARCHAR(400)")]
        public string Billcode { get; set; }

        /// <summary>
        /// 单据类型(ERP.BillType.BillTypeEnum)
        /// </summary>
		[ColumnMapper(ColumnName = "Billtype", ColumnDataType = "INT")]
        public int Billtype { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
		[ColumnMapper(ColumnName = "CreateDate", ColumnDataType = "DATETIME")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
		[ColumnMapper(ColumnName = "LastUpdateTime", ColumnDataType = "DATETIME")]
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 总金额(含税)
        /// </summary>
		[ColumnMapper(ColumnName = "TotalMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总金额(不含税)
        /// </summary>
		[ColumnMapper(ColumnName = "NTotalMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
		[ColumnMapper(ColumnName = "TotalQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 报价有效期
        /// </summary>
		[ColumnMapper(ColumnName = "Period", ColumnDataType = "INT")]
        public int Period { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
		[ColumnMapper(ColumnName = "Comment", ColumnDataType = "NVARCHAR(600)")]
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
		[ColumnMapper(ColumnName = "Explain", ColumnDataType = "NVARCHAR(600)")]
        public string Explain { get; set; }

        /// <summary>
        /// 创建人(ERP.Biz.M_INFO.Model.MOperator)
        /// </summary>
		[ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT")]
        public int Maker { get; set; }

        /// <summary>
        /// 最后修改操作员(ERP.Biz.M_INFO.Model.MOperator)
        /// </summary>
		[ColumnMapper(ColumnName = "Reviser", ColumnDataType = "INT")]
        public int Reviser { get; set; }

        /// <summary>
        /// 整单折扣
        /// </summary>
		[ColumnMapper(ColumnName = "Discount", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Discount { get; set; }

        /// <summary>
        /// 整单返点
        /// </summary>
		[ColumnMapper(ColumnName = "Tax", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Tax { get; set; }

        /// <summary>
        /// 订单完成状态
        /// </summary>
		[ColumnMapper(ColumnName = "BillStatus", ColumnDataType = "INT")]
        public int BillStatus { get; set; }

        /// <summary>
        /// 运输方式
        /// </summary>
		[ColumnMapper(ColumnName = "WayMode", ColumnDataType = "NVARCHAR(200)")]
        public string WayMode { get; set; }

        /// <summary>
        /// 运单编号
        /// </summary>
		[ColumnMapper(ColumnName = "WayBillCode", ColumnDataType = "NVARCHAR(200)")]
        public string WayBillCode { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
		[ColumnMapper(ColumnName = "ArticlesNumber", ColumnDataType = "NVARCHAR(200)")]
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
		[ColumnMapper(ColumnName = "PackWay", ColumnDataType = "NVARCHAR(200)")]
        public string PackWay { get; set; }

        /// <summary>
        /// 承运商(ERP.Biz.M_INFO.Model.MBusinessUnit)
        /// </summary>
		[ColumnMapper(ColumnName = "CarrierUnitID", ColumnDataType = "INT")]
        public int CarrierUnitID { get; set; }

        /// <summary>
        /// 是否审核(1未审核2已审核3已审核已处理)
        /// </summary>
		[ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT")]
        public byte IfAudit { get; set; }

        /// <summary>
        /// 部门(ERP.Biz.M_INFO.Model.MDepartment)
        /// </summary>
		[ColumnMapper(ColumnName = "DID", ColumnDataType = "INT")]
        public int DID { get; set; }

        /// <summary>
        /// 是否提醒
        /// </summary>
		[ColumnMapper(ColumnName = "CanAlert", ColumnDataType = "BIT")]
        public bool CanAlert { get; set; }

        /// <summary>
        /// 延误方式
        /// </summary>
		[ColumnMapper(ColumnName = "DelayType", ColumnDataType = "TINYINT")]
        public byte DelayType { get; set; }

        /// <summary>
        /// 延误天数
        /// </summary>
		[ColumnMapper(ColumnName = "DelayDay", ColumnDataType = "INT")]
        public int DelayDay { get; set; }

        /// <summary>
        /// 延误日期
        /// </summary>
		[ColumnMapper(ColumnName = "DelayDate", ColumnDataType = "DATETIME")]
        public DateTime DelayDate { get; set; }

        /// <summary>
        /// 来源单ID
        /// </summary>
		[ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "INT")]
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 定金金额(含税)
        /// </summary>
		[ColumnMapper(ColumnName = "Deposit", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Deposit { get; set; }

        /// <summary>
        /// 定金金额(不含税)
        /// </summary>
		[ColumnMapper(ColumnName = "NDeposit", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NDeposit { get; set; }

        /// <summary>
        /// 币种编码(Fw.Model.ICurrency)
        /// </summary>
		[ColumnMapper(ColumnName = "CID", ColumnDataType = "INT")]
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
		[ColumnMapper(ColumnName = "Rate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Rate { get; set; }

        /// <summary>
        /// 预传价格成功次数
        /// </summary>
		[ColumnMapper(ColumnName = "PrePriceNum", ColumnDataType = "TINYINT")]
        public byte PrePriceNum { get; set; }

        /// <summary>
        /// 往来单位ID(erp.businessunit.ibll.businessunit)
        /// </summary>
		[ColumnMapper(ColumnName = "DealBID", ColumnDataType = "INT")]
        public int DealBID { get; set; }

        /// <summary>
        /// 总金额（不含反内扣）
        /// </summary>
		[ColumnMapper(ColumnName = "TotalinMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalinMoney { get; set; }

        /// <summary>
        /// 总金额(不含反内扣、不含税)
        /// </summary>
		[ColumnMapper(ColumnName = "NTotalinMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotalinMoney { get; set; }

        /// <summary>
        /// 订单是否终止
        /// </summary>
		[ColumnMapper(ColumnName = "IsStop", ColumnDataType = "BIT")]
        public bool IsStop { get; set; }

        /// <summary>
        /// 关闭原因
        /// </summary>
		[ColumnMapper(ColumnName = "StopReason", ColumnDataType = "NVARCHAR(600)")]
        public string StopReason { get; set; }

        /// <summary>
        /// 出库单是否已引用
        /// </summary>
		[ColumnMapper(ColumnName = "IsGoodsBillRefer", ColumnDataType = "BIT")]
        public bool IsGoodsBillRefer { get; set; }

        /// <summary>
        /// 收款单是否已引用
        /// </summary>
		[ColumnMapper(ColumnName = "IsMoneyBillRefer", ColumnDataType = "BIT")]
        public bool IsMoneyBillRefer { get; set; }

        /// <summary>
        /// 是否完成
        /// </summary>
		[ColumnMapper(ColumnName = "IsDone", ColumnDataType = "BIT")]
        public bool IsDone { get; set; }

        /// <summary>
        /// 业务时间
        /// </summary>
		[ColumnMapper(ColumnName = "BillTime", ColumnDataType = "DATETIME")]
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 会员id(ERP.SALE.IBLL.VIP)
        /// </summary>
		[ColumnMapper(ColumnName = "VIPID", ColumnDataType = "INT")]
        public int VIPID { get; set; }

        /// <summary>
        /// 是否终止提醒
        /// </summary>
		[ColumnMapper(ColumnName = "IsStopAlarm", ColumnDataType = "BIT")]
        public bool IsStopAlarm { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
		[ColumnMapper(ColumnName = "ImportType", ColumnDataType = "INT")]
        public int ImportType { get; set; }

        /// <summary>
        /// 调拨单是否已引用
        /// </summary>
		[ColumnMapper(ColumnName = "IsAllotBillRefer", ColumnDataType = "BIT")]
        public bool IsAllotBillRefer { get; set; }

        /// <summary>
        /// 调拨单是否已执行
        /// </summary>
		[ColumnMapper(ColumnName = "IsAllotDone", ColumnDataType = "BIT")]
        public bool IsAllotDone { get; set; }

        /// <summary>
        /// 采购订单是否已引用
        /// </summary>
		[ColumnMapper(ColumnName = "IsBuyOrderRefer", ColumnDataType = "BIT")]
        public bool IsBuyOrderRefer { get; set; }

        /// <summary>
        /// 采购订单是否已执行
        /// </summary>
		[ColumnMapper(ColumnName = "IsBuyOrderDone", ColumnDataType = "BIT")]
        public bool IsBuyOrderDone { get; set; }

        /// <summary>
        /// 自制生产订单是否已执行
        /// </summary>
		[ColumnMapper(ColumnName = "IsSelfMadeDone", ColumnDataType = "BIT")]
        public bool IsSelfMadeDone { get; set; }

        /// <summary>
        /// 外发生产订单是否已执行
        /// </summary>
		[ColumnMapper(ColumnName = "IsSubcontractDone", ColumnDataType = "BIT")]
        public bool IsSubcontractDone { get; set; }

        /// <summary>
        /// 自制生产任务单是否已执行
        /// </summary>
		[ColumnMapper(ColumnName = "IsSelfMadeTaskRefer", ColumnDataType = "BIT")]
        public bool IsSelfMadeTaskRefer { get; set; }

        /// <summary>
        /// 外发生产任务单是否已执行
        /// </summary>
		[ColumnMapper(ColumnName = "IsSubcontractTaskRefer", ColumnDataType = "BIT")]
        public bool IsSubcontractTaskRefer { get; set; }

        /// <summary>
        /// MRP是否已引用
        /// </summary>
		[ColumnMapper(ColumnName = "IsMRPRefer", ColumnDataType = "BIT")]
        public bool IsMRPRefer { get; set; }

        /// <summary>
        /// 采购单是否已引用
        /// </summary>
		[ColumnMapper(ColumnName = "IsBuyBillRefer", ColumnDataType = "BIT")]
        public bool IsBuyBillRefer { get; set; }

        /// <summary>
        /// 采购单是否已执行
        /// </summary>
		[ColumnMapper(ColumnName = "IsBuyDone", ColumnDataType = "BIT")]
        public bool IsBuyDone { get; set; }

        /// <summary>
        /// 是否已请购
        /// </summary>
		[ColumnMapper(ColumnName = "IsRequest", ColumnDataType = "TINYINT")]
        public byte IsRequest { get; set; }

        /// <summary>
        /// 费用总矩额(含税)
        /// </summary>
		[ColumnMapper(ColumnName = "TotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalFee { get; set; }

        /// <summary>
        /// 费用总金额(不含税)
        /// </summary>
		[ColumnMapper(ColumnName = "NTotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotalFee { get; set; }

        /// <summary>
        /// 品项优惠(含税)
        /// </summary>
		[ColumnMapper(ColumnName = "PreferenceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 品项优惠(不含税)
        /// </summary>
		[ColumnMapper(ColumnName = "NPreferenceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 是否组合生成
        /// </summary>
		[ColumnMapper(ColumnName = "IsCombineGenerated", ColumnDataType = "BIT")]
        public bool IsCombineGenerated { get; set; }

        /// <summary>
        /// 组合方式
        /// </summary>
		[ColumnMapper(ColumnName = "CombineType", ColumnDataType = "NVARCHAR(100)")]
        public string CombineType { get; set; }

        /// <summary>
        /// 是否带附件
        /// </summary>
		[ColumnMapper(ColumnName = "WithFile", ColumnDataType = "BIT")]
        public bool WithFile { get; set; }

        /// <summary>
        /// 费用支付方式(1先收费2货到付款)
        /// </summary>
		[ColumnMapper(ColumnName = "FeePayType", ColumnDataType = "INT")]
        public int FeePayType { get; set; }

        /// <summary>
        /// 送检是否完成（0无此项功能 1未送检 2部分送检 3 全部送检）
        /// </summary>
		[ColumnMapper(ColumnName = "IsPQDone", ColumnDataType = "INT")]
        public int IsPQDone { get; set; }

        /// <summary>
        /// 检验是否完成（0无此项功能 1未完成 2部分完成 3全部完成）
        /// </summary>
		[ColumnMapper(ColumnName = "IsQCDone", ColumnDataType = "INT")]
        public int IsQCDone { get; set; }

        /// <summary>
        /// 送检单是否引用（0无此项功能 1未引用 2部分引用 3全部引用）
        /// </summary>
		[ColumnMapper(ColumnName = "IsPQBillRefer", ColumnDataType = "INT")]
        public int IsPQBillRefer { get; set; }

        /// <summary>
        /// 检验单是否引用（0无此项功能 1未引用 2部分引用 3全部引用）
        /// </summary>
		[ColumnMapper(ColumnName = "IsQCBillRefer", ColumnDataType = "INT")]
        public int IsQCBillRefer { get; set; }

        /// <summary>
        /// 取消审核的业务类型 1.收货单产生的应收应付 2.订单完成
        /// </summary>
        [ColumnMapper(ColumnName = "CancelAuditType", ColumnDataType = "INT")]
        public int CancelAuditType { get; set; }
        #endregion
    }
}
