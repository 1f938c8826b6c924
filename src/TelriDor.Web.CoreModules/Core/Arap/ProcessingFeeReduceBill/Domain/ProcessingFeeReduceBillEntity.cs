/*
 * Carries a processing-fee reduce bill header as settable properties with no logic. Alongside it
 * are its lines, multi-accounting rows, user-defined header and detail values, and attachment ids.
 * The collection properties stay null until assigned, so code that walks Details, MultAType or
 * UserDefineDetail must allow for null. It differs from ProcessingFeeReduceBillOutputEntity in
 * three ways: IfAudit is the IfAuditStatus enum, Details holds
 * ProcessingFeeReduceBillDetailEntity, and FileIDList exists only here.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain
{
    public class ProcessingFeeReduceBillEntity
    {
        #region 字段
        public long BillNumberId { get; set; }
        /// <summary>
        /// Kept as a string, so the type enforces no date format. CreateDate, LastUpdateTime,
        /// CheckTime, Posttime and BillTime are DateTime values.
        /// </summary>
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
        /// <summary>
        /// Lower-case name as it stands, while the other name fields use Pascal case; property-name
        /// mapping must match it exactly.
        /// </summary>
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
        /// <summary>
        /// The add-bill validator passes fields with these same names, together with Maker, to
        /// CheckPreferenceMoney on its own entity.
        /// </summary>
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
        public IfAuditStatus IfAudit { get; set; }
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
        /// <summary>
        /// An int rather than a bool. On the add-bill entity, a field of this name equal to 1 makes
        /// CheckBillIndex skip its IsIni check.
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 多核算
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<ProcessingFeeReduceBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义列
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
        #endregion

    }
}
