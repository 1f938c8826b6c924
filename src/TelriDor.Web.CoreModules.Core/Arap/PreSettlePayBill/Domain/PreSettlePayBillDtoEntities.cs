/*
 * Plain data shapes for a settle-pay bill. The header holds identity, parties, currency and rate,
 * money amounts paired with N-prefixed counterparts, audit and posting fields, status flags, its
 * detail rows and user-defined fields. The detail row is the second shape. Neither type has
 * behavior, and the only defaults set are the -1 order-link ids on detail rows.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain
{
    /// <summary>
    /// Header entity whose list properties have no initializer, so Details and UserDefineDetail are
    /// null until a caller assigns them.
    /// </summary>
    public class PreSettlePayBillEntity
    {

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public string FileIDList { get; set; }

        public int DealBID { get; set; } //结算单位
        public string DealBName { get; set; }

        public int SID { get; set; }
        public string SFullName { get; set; }
        public int CID { get; set; }
        public string CName { get; set; }
        public decimal Rate { get; set; }
        public int Maker { get; set; }
        public string makername { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// These DateTime fields are non-nullable and read as DateTime.MinValue when never
        /// assigned.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }

        public decimal PreferenceMoney { get; set; }  //优惠金额
        public decimal NPreferenceMoney { get; set; }  //优惠金额

        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int Period { get; set; }   //账期
        public string Explain { get; set; }
        public string Comment { get; set; }

        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Typed as IfAuditStatus here, while PreSettlePayBillOutputEntity holds IfAudit as a plain
        /// int, so moving the value between them needs a cast.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }

        public int SettleStyle { get; set; } //结算方式
        public int SettleState { get; set; } //结算状态
        public int ImportType { get; set; }  //导入方式：1-cs 2-bs 3-wv
        public int ATID { get; set; }
        public Int32 ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }

        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public DateTime BillTime { get; set; }

        public List<PreSettlePayBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 用户自定义
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

    }
    /// <summary>
    /// Detail row of the header's Details list; BillNumberID is a long to match the header's
    /// BillNumberId.
    /// </summary>
    public class PreSettlePayBillDetailEntity
    {
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public string Remarks { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public string usercode { get; set; }
        public string fullname { get; set; }
        public decimal Total { get; set; }

        public int TeamNo { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public int VipID { get; set; }
        public int OrderBillType { get; set; }
        /// <summary>
        /// Defaults of -1 mean an order link that is never assigned reads -1, not 0.
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        public int OrderBillNumberID { get; set; } = -1;

        public decimal NTotal { get; set; }
        public int ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public bool IsIni { get; set; }
    }
}
