/*
 * Carries one batch member top-up bill into the domain service. Header values are plain settable
 * properties, per-member rows sit in Details, multi-account receipt entries in MultAType, and
 * user-defined fields in UserDefineIndex and UserDefineDetail. The class holds no logic, so
 * nothing here checks the totals against the rows. IVipAddMoneyBatchBillDomainService accepts it
 * for Save and Pass, while LoadBill returns the separate output entity.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain
{
    public class VipAddMoneyBatchBillEntity
    {
        /// <summary>
        /// A long, matching the id that LoadBill takes and the BillNumberId on each detail row.
        /// </summary>
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }

        public int SID { get; set; }
        /// <summary>
        /// Kept as a string rather than a DateTime, so no date parsing or format rule applies at
        /// this level.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public int EID { get; set; }
        public int Maker { get; set; }
        public int DID { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int AID { get; set; }
        public int CID { get; set; }

        /// <summary>
        /// 在手金额
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// Sits beside TotalInMoney as a separate value; nothing in this class keeps the two in
        /// step.
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 充值总额
        /// </summary>
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 赠送总额
        /// 初期的赠送总额 == 金额合计时， 赠送总额请写成一样的
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal Rate { get; set; }

        /// <summary>
        /// 收款账户ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 收费账户ID
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// 是否启用多账户收款
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 多账户收款信息中， 通常是从 AccountTypeDetail 上加载的持久化信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// From here on, value-type flags and counters default to false or 0 when a caller leaves
        /// them unset.
        /// </summary>
        public bool Draft { get; set; }
        public int CheckIndex { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string RedReason { get; set; }
        public int WriteOff { get; set; }

        /// <summary>
        /// 是否对账
        /// </summary>
        public bool IsCheckAccount { get; set; }

        /// <summary>
        /// 是否校对
        /// </summary>
        public int Reconciliation { get; set; }

        /// <summary>
        /// 红冲 状态为: 1，
        /// 原单ID ---> 红冲时存放这个单的原单ID， 
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// Unassigned DateTime properties hold DateTime.MinValue rather than null, so an unset time
        /// cannot be told apart from that value.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        /// <summary>
        /// Typed as the IfAuditStatus enum here, whereas the output entity exposes the same name as
        /// a plain int.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 账本ID
        /// </summary>
        public int ATID { get; set; }

        public int Period { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list; the same holds for
        /// MultAType and the user-defined fields.
        /// </summary>
        public List<VipAddMoneyBatchBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义字段， 是否注册过模版， 如果注册过， 将不取到
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义字段， 是否注册过模版， 如果注册过， 将不取到
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 字段来源类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 警示天数
        /// </summary>
        public int? AlertDay { get; set; } = 9999;
    }
}
