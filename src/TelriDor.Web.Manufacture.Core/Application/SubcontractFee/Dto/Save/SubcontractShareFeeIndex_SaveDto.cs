/*
 * Holds one subcontract shared-fee bill for saving as a single object: header fields, detail rows,
 * multi-account rows and user-defined fields. Data annotations on the members and two class-level
 * validators check it. The constructor fills in defaults for the import type and the timestamps.
 * Explicit interface members forward BillDate, BillType and BillNumberID to the public or base
 * properties, so the interface view and the class view always read and write the same value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save
{
    /// <summary>
    /// Marked serializable so whole instances, including the detail lists, can go through runtime
    /// serialization.
    /// </summary>
    [Serializable]
    [Validator(typeof(SubcontractFeeDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SubcontractShareFeeIndex_SaveDto : BillInputDto, IBillIndexAgreeOn, IAgreeOn, IModel
    {
        /// <summary>
        /// ImportType starts at -999 unless the caller sets it. BillTime and CreateDate take local
        /// time when the object is built, so they keep that moment unless they are overwritten
        /// before saving.
        /// </summary>
        public SubcontractShareFeeIndex_SaveDto()
        {
            ImportType = -999;
            BillTime = DateTime.Now;
            CreateDate = DateTime.Now;
        }

        public string FileIDList { get; set; }
        /// <summary>
        /// Kept as a string, not a DateTime; this class does not check its format.
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// BillCode must be present and at most 200 characters long.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        public int BID { get; set; }

        /// <summary>
        /// Each party is checked twice: its numeric ID through MinValueCompare against 0, and its
        /// display name through Required, with the same message for both.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "委外加工单位不能为空！")]
        public int DealBID { get; set; }
        [Required(ErrorMessage = "委外加工单位不能为空！")]
        public string DealBName { get; set; }

        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        /// <summary>
        /// The currency has only the ID check and no name field. Rate carries no annotation.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "币种不能为空！")]
        public int CID { get; set; }
        public decimal Rate { get; set; }

        [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        [Required(ErrorMessage = "经手人不能为空！")]
        public string EFullName { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public decimal TotalQty { get; set; }
        public int IfAudit { get; set; }

        [Required(ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public string ReviserName { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? CheckTime { get; set; }
        public DateTime? Posttime { get; set; }
        public int Poster { get; set; }
        public bool Draft { get; set; }
        public int KOutID { get; set; }
        public int KInID { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public int Period { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public int RedWord { get; set; }
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public int IfMulAccount { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public int SettleState { get; set; }
        public int SettleStyle { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal IniCompleteTotal { get; set; }
        public decimal IniNCompleteTotal { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public int? AlertDay { get; set; }
        public bool IsCheckAccount { get; set; }
        public int Reconciliation { get; set; }
        public bool IsRevisedAfterChecked { get; set; }
        public bool IsAppended { get; set; }
        public int TeamNo { get; set; }
        public bool FinanceReview { get; set; }
        public int FinancialAuditor { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until the caller assigns a list.
        /// </summary>
        public List<SubcontractShareFeeDetail_SaveDto> Details { get; set; }

        /// <summary>
        /// Multi-account rows. Like Details, this is null unless assigned.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// Explicit implementation that forwards to the public BillDate, so a value set through
        /// IBillIndexAgreeOn and the public BillDate are always the same.
        /// </summary>
        string IBillIndexAgreeOn.BillDate
        {
            get { return BillDate; }
            set { BillDate = value; }
        }
        /// <summary>
        /// User-defined header values; UserDefineDetail below holds the per-row values. Both are
        /// null unless set.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public int ImportType { get; set; }
        public DateTime BillTime { get; set; }
        public DateTime CreateDate { get; set; }

        #region 接口实现
        /// <summary>
        /// Reads and writes go to the base BillInputDto property, so code that uses the interface
        /// changes the same state as code that uses the base class.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            get { return base.BillType; }
            set { base.BillType = value; }
        }

        /// <summary>
        /// Forwards the long bill number ID to the base class in the same way as BillType.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID
        {
            get { return base.BillNumberID; }
            set { base.BillNumberID = value; }
        }
        #endregion
    }
}
