/*
 * Shapes a processing-fee reduce bill for output. The header has the same fields as
 * ProcessingFeeReduceBillEntity, and AddebtBillDetailOutputEntity is a line type that mirrors
 * ProcessingFeeReduceBillDetailEntity. Both classes are plain settable properties with no logic.
 * Filling the header from the domain entity needs two conversions: IfAudit goes from the
 * IfAuditStatus enum to int, and each detail line becomes the output line type. There is no
 * FileIDList to fill. On the lines, AlertDay is the only field whose type changes, becoming
 * nullable.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain
{
    public class ProcessingFeeReduceBillOutputEntity
    {
        #region 字段
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int DealBID { get; set; }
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
        public System.DateTime CreateDate { get; set; }
        public System.DateTime LastUpdateTime { get; set; }
        public System.DateTime CheckTime { get; set; }
        public System.DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// A plain int here, so an IfAuditStatus value from the domain entity needs an explicit
        /// cast. Any int can be stored, including one with no named enum member.
        /// </summary>
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int ImportType { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public System.DateTime WriteOffDate { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public System.DateTime BillTime { get; set; }
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 多核算
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<AddebtBillDetailOutputEntity> Details { get; set; }

        /// <summary>
        /// 自定义列
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// User-defined detail values sit in their own list beside Details; no line type here holds
        /// them.
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        #endregion
    }
    /// <summary>
    /// Element type of ProcessingFeeReduceBillOutputEntity.Details. Its fields match
    /// ProcessingFeeReduceBillDetailEntity name for name, with AlertDay the one type difference.
    /// </summary>
    public class AddebtBillDetailOutputEntity
    {
        /// <summary>
        /// Carries the row index with no summary here. On ProcessingFeeReduceBillDetailEntity, the
        /// same property is documented as used for vo-to-domain conversion.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        public string Remarks { get; set; }
        public int BID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int RedWord { get; set; }
        public int TeamNo { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// Nullable, unlike the int AlertDay on ProcessingFeeReduceBillDetailEntity, so a missing
        /// alert day can stay null instead of reading as 0. Copying a line back to the domain type
        /// needs a default for null.
        /// </summary>
        public int? AlertDay { get; set; }
        public bool IfStopMoney { get; set; }
        public bool Draft { get; set; }
        public bool IsIni { get; set; }
        /// <summary>
        /// Both the header and each line carry a BillType, and nothing in these types keeps the two
        /// equal.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 提交审核接口上，单据支持审核反审核，列表界面的引用行数据
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }
    }
}
