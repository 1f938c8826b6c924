/*
 * Carries a purchase quality-inspection bill between the web layer and storage.
 * BuyQCItemsBillInput and its detail rows hold what a client submits, and BuyQCItemsBillOutput
 * with BuyQCItemsBillDetail hold a bill read back as an entity. Submitted input is checked by the
 * validators named on the input class, one of which compares each row's total, qualified and fail
 * quantities. The output class exposes several base members again through explicit
 * INewBillResponse and IBillIndexAgreeOn implementations, so code holding either interface reads
 * and writes the same header values.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.UserParam;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos
{
	/// <summary>
	/// BuyQCItemsBillValidator checks the supplier, the employee and department when their IDs are
	/// positive, and the detail rows.
	/// </summary>
	[Validator(typeof(Validation.BuyQCItemsBillValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class BuyQCItemsBillInput : BillInputDto
    {
        #region 单据表头
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public int PID { get; set; }
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// Nullable, but the validator passes it to the supplier check on every submission, unlike
        /// EID and DID, which are checked only when greater than zero.
        /// </summary>
        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int? EID { get; set; }

        public string EFullName { get; set; }

        public int? DID { get; set; }
        public string DFullName { get; set; }

        public decimal? TotalQty { get; set; }

        public int IfAudit { get; set; }

        public string MakerName { get; set; }

        public int Reviser { get; set; }

        public string ReviserName { get; set; }

        /// <summary>
        /// Set to local server time when the object is constructed; a deserializer that supplies
        /// its own value replaces it.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        public DateTime? LastUpdateTime { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public DateTime? CheckTime { get; set; }
        public int Auditor { get; set; }

        public long FromBillNumberID { get; set; }

        public long FromBillType { get; set; }

        public long FromBillID { get; set; }

        /// <summary>
        /// 单据自定义项
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        ///单据自定义项 
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        public bool Draft { get; set; }
        public string FileIDList { get; set; }
        public long CheckIndex { get; set; }
        #endregion

        #region 单据表体
        /// <summary>
        /// Starts as an empty list rather than null, so rows can be added directly; the validator
        /// still rejects an empty or null list with a request to enter inspection items.
        /// </summary>
        public List<BuyQCItemsBillInputDetail> Details { get; set; } = new List<BuyQCItemsBillInputDetail>();
        #endregion
    }

    public class BuyQCItemsBillInputDetail
    {
        /// <summary>
        /// Zero-based row position from the client; the validator reports errors at __RowIndex + 1,
        /// so a failing row with __RowIndex 2 is reported as row 3.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }

        public BillType BillType { get; set; }

        public int? ID { get; set; }

        public long BillID { get; set; }

        public int PQID { get; set; }

        public string PQUserCode { get; set; }

        public string PQFullName { get; set; }

        public string PQNorm { get; set; }

        public int DID { get; set; }

        public string DUserCode { get; set; }

        public string DFullName { get; set; }

        public int EID { get; set; }

        public string EUserCode { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// Total inspected quantity; the validator requires it to equal QualifiedQty + FailQty
        /// exactly, e.g. 10 passes with 7 and 3 but fails with 7 and 2.
        /// </summary>
        public decimal Qty { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public decimal FloatQty { get; set; }

        /// <summary>
        /// The validator rejects a row where this and FailQty are both 0; one of them being nonzero
        /// is enough.
        /// </summary>
        public decimal QualifiedQty { get; set; }

        public decimal QualifiedFloatQty { get; set; }

        public decimal FailQty { get; set; }

        public decimal FailFloatQty { get; set; }

        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }

        public int ShowOrder { get; set; }

        public string RelativeRowID { get; set; }

        public string Remarks { get; set; }

        public string FailResult { get; set; }

        public bool Draft { get; set; }
    }

    /// <summary>
    /// Bill code, date, type, number and maker fields come from BillBase_IndexModel and are mapped
    /// onto the two interfaces below.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCItemsBillOutput : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn
    {
        #region 单据表头

        /// <summary>
        /// Only PID in this class carries IsIgnored for column mapping.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int PID { get; set; }
        public int SID { get; set; }
        public int EID { get; set; }
        /// <summary>
        /// An explicit auto-property gets its own backing storage, so INewBillResponse.EID is
        /// independent of the public EID and assigning one does not change the other; the same
        /// holds for DID below.
        /// </summary>
        int INewBillResponse.EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        int INewBillResponse.DID { get; set; }
        public string DFullName { get; set; }
        public string SFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// 0=一般单据 1=已填一张 2=已填多张 3=正在填
        /// </summary>
        public int GridType { get; set; }
        public int ImportType { get; set; } = -999;
        public bool Draft { get; set; }
        public string remarks { get; set; }
        public int WithFile { get; set; }
        public string AuditorName { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public long FromBillID { get; set; }

        /// <summary>
        /// These explicit members forward to the base properties, so BillCode read through
        /// INewBillResponse is the same value as the class's own BillCode.
        /// </summary>
        string INewBillResponse.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string INewBillResponse.BillDate { get => base.BillDate; set => base.BillDate = value; }
        BillType INewBillResponse.BillType { get => base.BillType; set => base.BillType = value; }
        long INewBillResponse.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        #region 补齐验证缺少参数字段
        /// <summary>
        /// Same forwarding for IBillIndexAgreeOn, so both interfaces and the base share one set of
        /// header values; a BillCode set through either interface is seen by the other.
        /// </summary>
        string IBillIndexAgreeOn.BillCode { get => base.BillCode; set => base.BillCode = value; }
        string IBillIndexAgreeOn.BillDate { get => base.BillDate; set => base.BillDate = value; }
        BillType IBillIndexAgreeOn.BillType { get => base.BillType; set => base.BillType = value; }
        long IBillIndexAgreeOn.BillNumberID { get => base.BillNumberID; set => base.BillNumberID = value; }

        int IBillIndexAgreeOn.Maker { get => base.Maker; set => base.Maker = value; }
        string IBillIndexAgreeOn.MakerName { get => base.MakerName; set => base.MakerName = value; }
        int IBillIndexAgreeOn.Reviser { get => base.Reviser; set => base.Reviser = value; }
        string IBillIndexAgreeOn.ReviserName { get => base.ReviserName; set => base.ReviserName = value; }
        DateTime IBillIndexAgreeOn.CreateDate { get => base.CreateDate; set => base.CreateDate = value; }
        #endregion

        #endregion

        #region  单据表体

        /// <summary>
        /// No initializer, so this stays null until assigned, unlike Details on the input class.
        /// </summary>
        public List<BuyQCItemsBillDetail> Details { get; set; }

        #endregion
    }

    /// <summary>
    /// Detail row of the output; its quantities are nullable, whereas the input row's quantities
    /// default to 0.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCItemsBillDetail : BillBase_DetailsModel
    {
        public BillType BillType { get; set; }

        public long BillID { get; set; }

        public int PQID { get; set; }

        public string TypeID { get; set; }
        public string PQUserCode { get; set; }

        public string PQFullName { get; set; }

        public string PQNorm { get; set; }

        public int DID { get; set; }

        public string DUserCode { get; set; }

        public string DFullName { get; set; }

        public int EID { get; set; }

        public string EUserCode { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// Nullable here, so a row read back can carry no value where the input row would hold 0.
        /// </summary>
        public decimal? Qty { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public decimal? FloatQty { get; set; }

        public decimal? QualifiedQty { get; set; }

        public decimal? QualifiedFloatQty { get; set; }

        public decimal? FailQty { get; set; }

        public decimal? FailFloatQty { get; set; }

        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }

        public string RelativeRowID { get; set; }

        public string Remarks { get; set; }

        public string FailResult { get; set; }
    }
}
