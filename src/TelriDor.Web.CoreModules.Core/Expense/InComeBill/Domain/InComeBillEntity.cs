/*
 * Input model for an income bill. The header holds identity, parties, accounts, currency and rate,
 * audit trail, amounts in local and original currency, settlement, reconciliation and write-off
 * flags, plus detail rows and user-defined index and detail fields. Ids are plain ints, with their
 * display names in separate string properties. Only AlertDay (9999) and ImportType (-999) start
 * with non-default values. Every other property starts at its type default: 0, false, null or
 * DateTime.MinValue. Details, MultAType and the user-defined collections start null, not empty.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain
{
    /// <summary>
    /// 收款单
    /// </summary>
    public class InComeBillEntity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 自定义单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 付款客户ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 付款客户名称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 是否交易多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 账户分类日常日常资金
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 经手人账户
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 交易单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 交易单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 收款员工ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 收款员工名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 收款账户
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 收款账户名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 收款部门ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 收款部门名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 币种id
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string CName { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人姓名
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改/红冲人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 本币实收
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 原币实收
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 本币优惠
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 原币优惠
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 本币余额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 原币余额
        /// </summary>
        public decimal NCompleteTotal { get; set; }


        /// <summary>
        /// 核销的发票单据编号【源单回写完成信息用】
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销的发票类型【源单回写完成信息用】
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 核销的发票本币金额【源单回写完成信息用】
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 核销的发票原币金额【源单回写完成信息用】
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 汇差调整:0不处理 1收取 2支付
        /// </summary>
        public int IfStopMoney { get; set; }

        /// <summary>
        /// 审核标志
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否包含年结
        /// </summary>
        public int IfYearBill { get; set; }


        /// <summary>
        /// 是否期初导入单据
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 结算方式ID
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 是否已结算
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 核销账户ID
        /// </summary>
        public int Atid { get; set; }
        /// <summary>
        /// 财务科目ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 对账状态 0：未对账  1 ：已对账
        /// </summary>
        public int IsCheckAccount { get; set; }

        /// <summary>
        /// 对账核销状态 0:未完成   1：完成 
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 修改审核单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 到期提醒天数
        /// </summary>
        public int AlertDay
        {
            // The initializer runs at construction, so any creator that never assigns AlertDay,
            // such as a deserializer given input without the field, leaves it at 9999 rather than
            // 0.
            get;
            // The public setter overwrites the default: assigning 30 stores 30. No range is
            // enforced here, so 0 or negative values are kept as given.
            set;
        } = 9999;   //默认请传9999(因兼容导入功能的提醒天数默认都为9999)

        /// <summary>
        /// 导入的方式
        /// </summary>
        public int ImportType
        {
            // A new instance reads -999 until something assigns ImportType. Seeing -999 therefore
            // means the value was never set, unless a caller set -999 itself.
            get;
            // Any int is accepted on assignment, including 0 and negatives.
            set;
        } = -999;   //默认请传-999(导入的方式type有负数，0，正数)

        /// <summary>
        /// 单据明细实体列表
        /// </summary>
        public List<InComeBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 单据索引自定义参数
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 单据明细自定义参数
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }


    }

    /// <summary>
    /// One row of an income bill's detail list. Each row repeats BillNumberID, BillType, Draft,
    /// IsIni and RedWord from the bill level, but nothing in this type ties them to the header's
    /// values. Whether they agree depends on the code that fills the rows. Amounts come as Total
    /// and NTotal, and AID, DID, SID and EID are ids only. The matching names appear only in
    /// InComeBillOutputDetailEntity.
    /// </summary>
    public class InComeBillDetailEntity
    {
        #region 构造成员
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 外币账户ID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 核销批号
        /// </summary>
        public string TeamNo { get; set; }

        /// <summary>
        /// 单据明细ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 付款账户
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 序号，从1开始
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否期初导入单据
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }
        #endregion 构造成员
    }
}
