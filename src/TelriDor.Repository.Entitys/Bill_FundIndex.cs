/*
 * Maps one header row of Bill_FundIndex, a fee-related bill table, through TableMapper and
 * ColumnMapper; its only behaviour is the CreateDate default. The properties cover bill identity
 * and dates, party and organisation IDs, and amounts kept in pairs of local currency and original
 * currency (the N-prefixed twins). They also cover settlement and charge-off state, and workflow
 * flags for draft, audit, reversal and finance review, each with the user ID who acted.
 * FromBillNumberID and FromBillType name the direct-transfer bill a settlement was generated from.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 实体类 Bill_FundIndex 存放所有属性
    /// </summary>
    [Serializable]
    [TableMapper("Bill_FundIndex", "费用相关主表")]
    public class Bill_FundIndex
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        [ColumnMapper(ColumnName = "CreateDate", ColumnDescription = "创建时间", ColumnDataType = "DATETIME")]
        public DateTime CreateDate { get; set; } = DateTime.Now;

        #region Constructor

        /// <summary>
        /// The CreateDate initializer runs with each construction, so a new instance gets the
        /// creating machine's local DateTime.Now. Every other DateTime here stays DateTime.MinValue
        /// until assigned. Deserialization through BinaryFormatter does not run constructors or
        /// initializers, so CreateDate then comes only from the serialized data.
        /// </summary>
        public Bill_FundIndex() { }

        #endregion

        #region Mapper Property

        /// <summary>
        /// Unlike the two QC tables, no property in this class carries IsPrimaryKey or IsIdentity.
        /// BillNumberId is therefore not marked for database generation, and its BIGINT value is
        /// whatever the caller assigns.
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDescription = "单据主编号", ColumnDataType = "BIGINT")]
        public long BillNumberId { get; set; }


        /// <summary>
        /// 单据创建日期
        /// </summary>
        [ColumnMapper(ColumnName = "BillDate", ColumnDescription = "单据日期", ColumnDataType = "DATETIME")]
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据编号，单据唯一的编号：如果是草稿，那么CreateDate就是当前单据时间，如果是已审核单据，BillDate就是当前单据时间
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDescription = "单据编号", ColumnDataType = "NVARCHAR(200)")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDescription = "单据类型", ColumnDataType = "INT")]
        public int BillType { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        [ColumnMapper(ColumnName = "BID", ColumnDescription = "往来单位", ColumnDataType = "INT")]
        public int BID { get; set; }

        /// <summary>
        /// 是否是多账户
        /// </summary>
        [ColumnMapper(ColumnName = "IfMulAccount", ColumnDescription = "是否是多账户", ColumnDataType = "BIT")]
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 收付款期限
        /// </summary>
        [ColumnMapper(ColumnName = "AlertDay", ColumnDescription = "收付款期限", ColumnDataType = "INT")]
        public int AlertDay { get; set; }

        /// <summary>
        /// 默认与Bid相同,-1表示没有，可以为负数,真正判断是否有项目，使用AID>=0
        /// </summary>
        [ColumnMapper(ColumnName = "AID", ColumnDescription = "项目ID", ColumnDataType = "INT")]
        public int AID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        [ColumnMapper(ColumnName = "DealBID", ColumnDescription = "往来单位ID", ColumnDataType = "INT")]
        public int DealBID { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDescription = "职员ID", ColumnDataType = "INT")]
        public int EID { get; set; }

        /// <summary>
        /// 部门ID：没有字段是因为那个单据不是按照部门过账，或者单据不是按照部门过账，订单里面没有部门信息，发货单，采购入库里面有部门ID
        /// 所以将部门ID一起集成到CBill里面，当所有单据初始化之后，删除RBill
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDescription = "部门ID", ColumnDataType = "INT")]
        public int DID { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDescription = "分支机构ID", ColumnDataType = "INT")]
        public int SID { get; set; }

        /// <summary>
        /// 币种ID
        /// </summary>
        [ColumnMapper(ColumnName = "CID", ColumnDescription = "币种ID", ColumnDataType = "INT")]
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [ColumnMapper(ColumnName = "Rate", ColumnDescription = "汇率", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Rate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [ColumnMapper(ColumnName = "Maker", ColumnDescription = "制单人", ColumnDataType = "INT")]
        public int Maker { get; set; }

        /// <summary>
        /// 最后一次修改人
        /// </summary>
        [ColumnMapper(ColumnName = "Reviser", ColumnDescription = "修改人", ColumnDataType = "INT")]
        public int Reviser { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        [ColumnMapper(ColumnName = "Poster", ColumnDescription = "过账人", ColumnDataType = "INT")]
        public int Poster { get; set; }

        /// <summary>
        /// 最后一次修改时间
        /// </summary>
        [ColumnMapper(ColumnName = "LastUpdateTime", ColumnDescription = "最后一次修改时间", ColumnDataType = "DATETIME")]
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 创建日期：创建时间：如果已审核，需要记录这个字段，到时这张单据将这个字段改为BillDate
        /// </summary>
        [ColumnMapper(ColumnName = "CheckTime", ColumnDescription = "制单时间", ColumnDataType = "DATETIME")]
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间：过账时间还有第一次审核的时间，过账时间如果被修改了，那么这个字段还会被重新赋值,时间取服务器时间
        /// </summary>
        [ColumnMapper(ColumnName = "Posttime", ColumnDescription = "过账时间", ColumnDataType = "DATETIME")]
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 本币总金额,含税总金额-整单优惠
        /// </summary>
        [ColumnMapper(ColumnName = "TotalMoney", ColumnDescription = "本币总金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 原币总金额
        /// </summary>
        [ColumnMapper(ColumnName = "NTotalMoney", ColumnDescription = "原币总金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 收付款总金额，已结算总金额（未包含红冲产生的负数结算单）
        /// </summary>
        [ColumnMapper(ColumnName = "TotalInMoney", ColumnDescription = "收付款总金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 原币已结算总金额
        /// </summary>
        [ColumnMapper(ColumnName = "NTotalInMoney", ColumnDescription = "原币收付款总金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 优惠核算：仅仅在结算单中记录，核算时使用，其余单据只是记录优惠
        /// </summary>
        [ColumnMapper(ColumnName = "PreferenceMoney", ColumnDescription = "优惠", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 原币优惠
        /// </summary>
        [ColumnMapper(ColumnName = "NPreferenceMoney", ColumnDescription = "原币优惠", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 该单据已经被结算的结算金额（应收，应付）
        /// </summary>
        [ColumnMapper(ColumnName = "CompleteTotal", ColumnDescription = "结算金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 原币已结算的结算金额
        /// </summary>
        [ColumnMapper(ColumnName = "NCompleteTotal", ColumnDescription = "原币结算金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 期初结算金额：记录单据当次上期结余，结算里面也有该值
        /// </summary>
        [ColumnMapper(ColumnName = "IniCompleteTotal", ColumnDescription = "期初结算金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 期初原币结算金额
        /// </summary>
        [ColumnMapper(ColumnName = "IniNCompleteTotal", ColumnDescription = "期初原币结算金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 核销单位，发票核销单位默认等于发票单位，款项另开则这个值等于设置的那个欠款往来单位
        /// </summary>
        [ColumnMapper(ColumnName = "ChargeOffBID", ColumnDescription = "核销单位", ColumnDataType = "INT")]
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销类型：0默认 1欠款核销，2发票核销
        /// </summary>
        [ColumnMapper(ColumnName = "ChargeOffType", ColumnDescription = "核销类型", ColumnDataType = "INT")]
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 需要核销的金额，销售与购货均会产生应收应付款，即发票，可用该金额冲抵该应收应付款
        /// </summary>
        [ColumnMapper(ColumnName = "ChargeOffTotal", ColumnDescription = "核销金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 原币核销金额
        /// </summary>
        [ColumnMapper(ColumnName = "NChargeOffTotal", ColumnDescription = "原币核销金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 期间，用于账龄分析
        /// </summary>
        [ColumnMapper(ColumnName = "Period", ColumnDescription = "期间", ColumnDataType = "INT")]
        public int Period { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [ColumnMapper(ColumnName = "Explain", ColumnDescription = "说明", ColumnDataType = "NVARCHAR(600)")]
        public string Explain { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Comment", ColumnDescription = "摘要", ColumnDataType = "NVARCHAR(600)")]
        public string Comment { get; set; }

        /// <summary>
        /// 红冲说明
        /// </summary>
        [ColumnMapper(ColumnName = "RedReason", ColumnDescription = "红冲说明", ColumnDataType = "NVARCHAR(600)")]
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDescription = "草稿", ColumnDataType = "BIT")]
        public bool Draft { get; set; }

        /// <summary>
        /// 是否停止收款
        /// </summary>
        [ColumnMapper(ColumnName = "IfStopMoney", ColumnDescription = "是否停止收款", ColumnDataType = "BIT")]
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 是否审核：是否审核：0未审核，1已审核，
        /// </summary>
        [ColumnMapper(ColumnName = "IfAudit", ColumnDescription = "是否审核", ColumnDataType = "TINYINT")]
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        [ColumnMapper(ColumnName = "RedWord", ColumnDescription = "是否红冲", ColumnDataType = "TINYINT")]
        public int RedWord { get; set; }

        /// <summary>
        /// 是否是年初结存单据
        /// </summary>
        [ColumnMapper(ColumnName = "IfYearBill", ColumnDescription = "是否结存单据", ColumnDataType = "BIT")]
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否期初：代表来源是新增的期初：单据已经审核，但是来源还是前期处理
        /// </summary>
        [ColumnMapper(ColumnName = "IsIni", ColumnDescription = "是否期初", ColumnDataType = "BIT")]
        public bool IsIni { get; set; }

        /// <summary>
        /// 【为兼容过去版本中的月结状态，故状态为3，在后来的修改中并未有用到这一状态，因此可以重新使用】
        /// 结算:0未结算，1部分结算，2全部结算
        /// </summary>
        [ColumnMapper(ColumnName = "SettleStyle", ColumnDescription = "结算方式", ColumnDataType = "TINYINT")]
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        [ColumnMapper(ColumnName = "SettleState", ColumnDescription = "结算状态", ColumnDataType = "TINYINT")]
        public int SettleState { get; set; }

        /// <summary>
        /// 单据来源 默认为0
        /// </summary>
        [ColumnMapper(ColumnName = "ImportType", ColumnDescription = "单据来源", ColumnDataType = "INT")]
        public int ImportType { get; set; }

        /// <summary>
        /// 凭证模板ID
        /// </summary>
        [ColumnMapper(ColumnName = "ATID", ColumnDescription = "凭证模板ID", ColumnDataType = "INT")]
        public int ATID { get; set; }

        /// <summary>
        /// 往来科目ID
        /// </summary>
        [ColumnMapper(ColumnName = "ARAPACID", ColumnDescription = "往来科目", ColumnDataType = "INT")]
        public int ARAPACID { get; set; }

        /// <summary>
        /// 红冲人
        /// </summary>
        [ColumnMapper(ColumnName = "WriteOff", ColumnDescription = "红冲人", ColumnDataType = "INT")]
        public int WriteOff { get; set; }

        /// <summary>
        /// 红冲日期
        /// </summary>
        [ColumnMapper(ColumnName = "WriteOffDate", ColumnDescription = "红冲日期", ColumnDataType = "DATETIME")]
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 是否财务审核
        /// </summary>
        [ColumnMapper(ColumnName = "IsCheckAccount", ColumnDescription = "是否财务审核", ColumnDataType = "BIT")]
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        [ColumnMapper(ColumnName = "Reconciliation", ColumnDescription = "记账人", ColumnDataType = "INT")]
        public int Reconciliation { get; set; }

        /// <summary>
        /// 是否补录单据
        /// </summary>
        [ColumnMapper(ColumnName = "IsAppended", ColumnDescription = "是否补录单据", ColumnDataType = "BIT")]
        public bool IsAppended { get; set; }

        /// <summary>
        /// 业务时间
        /// </summary>
        [ColumnMapper(ColumnName = "BillTime", ColumnDescription = "单据时间", ColumnDataType = "DATETIME")]
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 财务审核
        /// </summary>
        [ColumnMapper(ColumnName = "FinanceReview", ColumnDescription = "财务审核", ColumnDataType = "BIT")]
        public bool FinanceReview { get; set; }

        /// <summary>
        /// 财务审核人
        /// </summary>
        [ColumnMapper(ColumnName = "FinancialAuditor", ColumnDescription = "财务审核人", ColumnDataType = "INT")]
        public int FinancialAuditor { get; set; }


        /// <summary>
        /// 结算单是从直拨单结算按钮生成时，对应的直拨单Id
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDescription = "来源单据", ColumnDataType = "BIGINT")]
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 结算单是从直拨单结算按钮生成时，对应的直拨单类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDescription = "来源单据类型", ColumnDataType = "INT")]
        public int FromBillType { get; set; }

        /// <summary>
        /// 事后费用累计分摊金额
        /// </summary>
        [ColumnMapper(ColumnName = "ShareFee", ColumnDescription = "事后费用累计分摊金额", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 是否上传了附件
        /// </summary>
        [ColumnMapper(ColumnName = "WithFile", ColumnDescription = "是否存在附件", ColumnDataType = "BIT")]
        public bool WithFile { get; set; }

        /// <summary>
        /// 凭证状态：用于过账，0订核 1生凭 2核凭 3标账
        /// </summary>
        [ColumnMapper(ColumnName = "CredenceStatus", ColumnDescription = "凭证状态", ColumnDataType = "INT")]
        public int CredenceStatus { get; set; }

        /// <summary>
        /// 取消单据的状态 默认为0 取消单据仅针对费用类会计业务单据:0 默认，1 取消审核清空财务审核数据 2 取消审核保留清空财务审核数据
        /// </summary>
        [ColumnMapper(ColumnName = "CancelAuditType", ColumnDescription = "", ColumnDataType = "INT")]
        public int CancelAuditType { get; set; }
        #endregion
    }
}
