using TelriDor.Web.BillPublicService.UserDefine.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
    /// <summary>
    /// Input shape of a pre-settlement bill: header fields plus detail lines and user-defined
    /// fields. Each party, department, operator and currency is held as an int id paired with a
    /// display name, and the two are kept separately.
    /// </summary>
    public class PreSettleBillEntity
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberId
        {
            get;
            set;
        }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate
        {
            // Held as a string rather than a DateTime, so whatever format the caller sends is kept
            // as text.
            get;
            set;
        }

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public Models.BillType BillType
        {
            get;
            set;
        }

        /// <summary>
        /// 客户
        /// </summary>
        public int BID
        {
            get;
            set;
        }

        /// <summary>
        /// 客户
        /// </summary>
        public string BFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商
        /// </summary>
        public int EID
        {
            get;
            set;
        }

        /// <summary>
        /// 供应商
        /// </summary>
        public string EFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 供销部门
        /// </summary>
        public int DID
        {
            get;
            set;
        }

        /// <summary>
        /// 供销部门
        /// </summary>
        public string DFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID
        {
            get;
            set;
        }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBName
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public int SID
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员
        /// </summary>
        public string SFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 币种
        /// </summary>
        public int CID
        {
            get;
            set;
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string CName
        {
            get;
            set;
        }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate
        {
            // Exchange rate between the foreign-currency fields (the N-prefixed amounts) and the
            // base-currency ones.
            get;
            set;
        }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker
        {
            get;
            set;
        }

        /// <summary>
        /// 制单人
        /// </summary>
        public string makername
        {
            get;
            set;
        }

        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser
        {
            get;
            set;
        }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster
        {
            get;
            set;
        }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName
        {
            get;
            set;
        }

        /// <summary>
        /// 过账人
        /// </summary>
        public string PosterName
        {
            get;
            set;
        }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate
        {
            get;
            set;
        }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime
        {
            get;
            set;
        }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime
        {
            get;
            set;
        }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 外币合计金额
        /// </summary>
        public decimal NTotalMoney
        {
            // Foreign-currency counterpart of TotalMoney; the same N prefix marks the other
            // foreign-currency amounts.
            get;
            set;
        }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 外币优惠金额
        /// </summary>
        public decimal NPreferenceMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 核销单ID
        /// </summary>
        public int ChargeOffBID
        {
            get;
            set;
        }

        /// <summary>
        /// 核销单类型
        /// </summary>
        public int ChargeOffType
        {
            get;
            set;
        }

        /// <summary>
        /// 核销总金额
        /// </summary>
        public decimal ChargeOffTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 核销总外币金额
        /// </summary>
        public decimal NChargeOffTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 完成总金额
        /// </summary>
        public decimal CompleteTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 外币完成总金额
        /// </summary>
        public decimal NCompleteTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 账期
        /// </summary>
        public int Period
        {
            get;
            set;
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason
        {
            get;
            set;
        }

        /// <summary>
        /// 单据状态
        /// </summary>
        public bool Draft
        {
            // Only a flag that tells a draft apart from a saved bill; review progress lives in
            // IfAudit.
            get;
            set;
        }

        /// <summary>
        /// 单据状态，进行状态标记来判断，1为未审核，2为已审核，3为审核驳回，4审核中
        /// </summary>
        public Models.Auditing.IfAuditStatus IfAudit
        {
            // Per the existing comment, 1 is not reviewed, 2 reviewed, 3 rejected and 4 under
            // review.
            get;
            set;
        }

        /// <summary>
        /// 红冲类型
        /// </summary>
        public int RedWord
        {
            get;
            set;
        }

        public bool IfYearBill
        {
            get;
            set;
        }

        public bool IsIni
        {
            // Opening-balance bill flag; the bill validators take IsIni into the date and
            // opening-balance checks.
            get; set;
        }

        /// <summary>
        /// 金额冻结标志
        /// </summary>
        public bool IfStopMoney
        {
            get;
            set;
        }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 结算标志
        /// </summary>
        public int SettleState
        {
            get;
            set;
        }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType
        {
            get;
            set;
        }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int ATID
        {
            // Both ATID and ARAPACID carry the same account-set label; the bill validator checks
            // ARAPACID.
            get;
            set;
        }

        /// <summary>
        /// 账套ID
        /// </summary>
        public int ARAPACID
        {
            get;
            set;
        }

        /// <summary>
        /// 任务核销;调并账核销
        /// 标记: 1.发起核销 2.核销完毕 3.驳回
        /// </summary>
        public int WriteOff
        {
            // Values 1, 2 and 3 follow the marker list in the summary above; other values have no
            // listed meaning.
            get;
            set;
        }

        /// <summary>
        /// 核销处理的日期
        /// </summary>
        public DateTime WriteOffDate
        {
            get;
            set;
        }

        /// <summary>
        /// 是否对账
        /// </summary>
        public bool IsCheckAccount
        {
            get;
            set;
        }

        /// <summary>
        /// 销售对账标志
        /// </summary>
		public int Reconciliation
        {
            get;
            set;
        }

        public DateTime BillTime { get; set; }

        /// <summary>
        /// Left null unless the caller assigns it; no empty list is created here.
        /// </summary>
        public List<PreSettleBillDetailEntity> Details { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Defaults to false, so a bill is saved unless the caller sets this.
        /// </summary>
        public bool IfSkipSave { get; set; } = false;

        /// <summary>
        /// A single string rather than a list, so several file ids have to share one text value.
        /// </summary>
        public string FileIDList { get; set; }

    }

    #region     子表

    /// <summary>
    /// One line of a pre-settlement bill.
    /// </summary>
    public class PreSettleBillDetailEntity
    {
        /// <summary>
        /// The double underscore sets this row index apart from the bill's business fields.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberID
        {
            get;
            set;
        }

        public Models.BillType BillType
        {
            get;
            set;
        }

        public string Remarks
        {
            get;
            set;
        }

        /// <summary>
        /// 预收类型
        /// </summary>
        public int AID
        {
            get;
            set;
        }

        /// <summary>
        /// 预收类型
        /// </summary>
        public string AFullName
        {
            get;
            set;
        }

        /// <summary>
		///     客户编码
		/// </summary>
		public string usercode
        {
            get;
            set;
        }

        /// <summary>
        ///     客户名称
        /// </summary>
        public string fullname
        {
            get;
            set;
        }

        /// <summary>
        /// 本位币发生额合计
        /// </summary>
        public decimal Total
        {
            get;
            set;
        }

        /// <summary>
        /// 核销组号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get;
            set;
        }


        /// <summary>
        /// 操作员
        /// </summary>
        public int SID
        {
            get;
            set;
        }

        /// <summary>
        /// Vip
        /// </summary>
        public int VipID
        {
            get;
            set;
        }

        /// <summary>
        /// 初始单据来源启用方式
        /// </summary>
        public int OrderBillType
        {
            get;
            set;
        }

        /// <summary>
        /// 初始单据来源ID
        /// </summary>
        public long OrderBillNumberID
        {
            get;
            // Starts at -1 rather than 0, so a line with no source bill can be told apart from one
            // whose source id is 0.
            set;
        } = -1;

        /// <summary>
        /// 初始单据来源ID
        /// </summary>
        public int OrderBillId
        {
            get;
            // Also starts at -1, for the same reason as OrderBillNumberID.
            set;
        } = -1;

        /// <summary>
        /// Foreign-currency counterpart of Total, which is held in base currency.
        /// </summary>
        public decimal NTotal { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// 红冲类型
        /// </summary>
        public int RedWord { get; set; }

        public bool IsIni { get; set; }
    }

    #endregion
}
