/*
 * Carries a self-made hand-over bill for saving in the same three-level tree as the load DTOs. The
 * header SelfMadeHandOverBillIndex_SaveDto holds SelfMadeHandOverBillDetail_SaveDto rows, each row
 * holds Bill_SelfMadeHandOverBill_MultiHandOver_SaveDto records, and each record holds
 * Bill_SelfMadeHandOverBill_MultiHandOver_Qty_SaveDto splits. Only the header carries validation:
 * data-annotation attributes on its required fields plus two validator types named at class level.
 * Field types differ from the load side in places; IsTicketRefer is an int on this header but a
 * bool on the load header, so mapping between the two needs conversion.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save
{
    /// <summary>
    /// One row to save. Unlike the load row, it adds StartDate, EndDate, Salary, SalaryHor,
    /// ProcedureSource, IsRefer and two relative row links, and it names the work group, equipment
    /// and procedure text *Name instead of *FullName.
    /// </summary>
    public class SelfMadeHandOverBillDetail_SaveDto : IBillDetailsIDAgreeOn
    {
        public long BillNumberID { get; set; }

        public int BillType { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public int PID { get; set; }
        public int BID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string GoodsNumber { get; set; }
        public int HandOverEID { get; set; }
        public string HandOverEFullName { get; set; }
        public int ReceiveEID { get; set; }
        public string ReceiveEFullName { get; set; }
        public int RelativeProductRowID { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int NextWID { get; set; }
        public string NextWFullName { get; set; }
        public int WorkGroupID { get; set; }
        public string WorkGroupName { get; set; }
        public int EquipmentID { get; set; }
        public string EquipmentName { get; set; }
        public int ProcedureID { get; set; }
        public string ProcedureName { get; set; }
        public int NextProcedureID { get; set; }
        public string NextFullName { get; set; }
        public int ProcedureType { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Both dates are nullable, so a row can be saved without a start or an end.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Nothing in this class limits the range of Salary or SalaryHor.
        /// </summary>
        public decimal Salary { get; set; }
        public decimal SalaryHor { get; set; }
        public decimal HandOverQty { get; set; }
        public decimal ReportQty { get; set; }
        public decimal ReceiveQty { get; set; }
        public decimal Qty { get; set; }
        public decimal QualifiedQty { get; set; }
        public decimal SelfMadeScrapQty { get; set; }
        public decimal MaterialScrapQty { get; set; }

        public decimal ConcessionQty { get; set; }

        public decimal SumMaterialScrapQty { get; set; }
        public decimal SumSelfMadeScrapQty { get; set; }
        public decimal SumScrapQty { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public string ProcedureSource { get; set; }
        public int PricingType { get; set; }
        public bool AllowOverMove { get; set; }
        public bool IsRefer { get; set; }

        /// <summary>
        /// 来源生产派工单单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源业务单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源业务单据种类
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源工票档案ID
        /// </summary>
        public int FromDispatchBillID { get; set; }

        public bool IsTicketRefer { get; set; }

        public int Maker { get; set; }

        /// <summary>
        /// Hand-over records of this row, null unless assigned.
        /// </summary>
        public List<Bill_SelfMadeHandOverBill_MultiHandOver_SaveDto> Details { get; set; }

        public int __RowIndex { get; set; }

        /// <summary>
        /// The hand-over product row this row hands over with; 0 for a row of its own (the dispatch domain's generated hand-over takes those)
        /// </summary>
        public int RelativeHOProductRowID { get; set; }
    }

    /// <summary>
    /// A hand-over record to save. Compared with the load record, it drops the name and code text,
    /// ReportQty and Qty, and adds NextProcedureID, WorkGroupID, WID and NextWID.
    /// </summary>
    public class Bill_SelfMadeHandOverBill_MultiHandOver_SaveDto
    {
        public long BillNumberID { get; set; }

        public int BillType { get; set; }
        public long BillID { get; set; }
        public long ID { get; set; }
        public int PID { get; set; }
        public int ReceiveEID { get; set; }
        public int HandOverEID { get; set; }
        public decimal HandOverQty { get; set; }
        public decimal QualifiedQty { get; set; }
        public decimal ConcessionQty { get; set; }
        public decimal SelfMadeScrapQty { get; set; }
        public decimal MaterialScrapQty { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public DateTime? HandOverTime { get; set; }
        public int Maker { get; set; }

        public List<Bill_SelfMadeHandOverBill_MultiHandOver_Qty_SaveDto> Details { get; set; }

        public bool IsHandOver { get; set; }

        public int __RowIndex { get; set; }


        public int NextProcedureID { get; set; }

        public int WorkGroupID { get; set; }
        public int WID { get; set; }
        public int NextWID { get; set; }
    }

    /// <summary>
    /// Quantity split to save, keyed by WorkGroupID and EID like the load split but without the
    /// PricingType that only the load split carries.
    /// </summary>
    public class Bill_SelfMadeHandOverBill_MultiHandOver_Qty_SaveDto
    {
        public long BillNumberID { get; set; }

        public int BillType { get; set; }
        public long BillID { get; set; }
        public long ID { get; set; }
        public long MultiHandOverID { get; set; }
        public int WorkGroupID { get; set; }
        public int EID { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// Starts as an empty string, so an unset remark here is empty rather than null, unlike the
        /// other Remarks properties in this file.
        /// </summary>
        public string Remarks { get; set; } = "";
        public decimal QualifiedQty { get; set; }
        public decimal SelfMadeScrapQty { get; set; }
        public decimal MaterialScrapQty { get; set; }
        public decimal ConcessionQty { get; set; }
        public decimal UsedHours { get; set; }
        public decimal WorkGroupReportQty { get; set; }
        public int __RowIndex { get; set; }
    }

    /// <summary>
    /// Header to save. The two ValidatorAttribute entries name SelfMadeHandOverDtoValidator and
    /// BillDefineValidator as whole-object checks beyond the per-property annotations.
    /// </summary>
    [Serializable]
    [ValidatorAttribute(typeof(SelfMadeHandOverDtoValidator))]
    [ValidatorAttribute(typeof(BillDefineValidator))]
    public class SelfMadeHandOverBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// Required rejects a missing or empty code, and StringLength caps it at 400 characters.
        /// </summary>
        [Required(ErrorMessage ="单据编号不能为空！")]
        [StringLength(400,ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// The date is a string and is only checked for presence here, not parsed.
        /// </summary>
        [Required(ErrorMessage ="单据日期不能为空！")]
        public string BillDate { get; set; }

        public List<SelfMadeHandOverBillDetail_SaveDto> Details { get; set; }

        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// Each key-and-name pair is checked twice, by MinValueCompare(0) on the int ID and by
        /// Required on its FullName, both with the same message, so one error text appears
        /// whichever part fails.
        /// </summary>
        [MinValueCompare(0,ErrorMessage ="分支机构不能为空！")]
        public int SID { get; set; }

        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }

        [MinValueCompare(0, ErrorMessage = "生产车间不能为空！")]
        public int WID { get; set; }

        [Required(ErrorMessage = "生产车间不能为空！")]
        public string WFullName { get; set; }

        [MinValueCompare(0, ErrorMessage ="负责人不能为空！")]
        public int EID { get; set; }

        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }

        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }

        /// <summary>
        /// Reviser and ReviserName carry no validation, unlike Maker and MakerName.
        /// </summary>
        public int Reviser { get; set; }
        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        public DateTime? AuditTime { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// Starts false here, while the load header starts Draft true, so a header built fresh for
        /// saving is not a draft unless the flag is set.
        /// </summary>
        public bool Draft { get; set; }
        public bool WithFile { get; set; }
        public int HandOverType { get; set; }
        public int TenantId { get; set; }
        public int CurrentEID { get; set; }
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// CreateDate and BillTime take the local DateTime.Now when the object is constructed; any
        /// later assignment replaces it, and an object built in code keeps the server's local time.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public DateTime BillTime { get; set; } = DateTime.Now;
        public bool IfGenerateReceiveBill { get; set; }
        public int IsTicketRefer { get; set; }
        public bool IfUpdateData { get; set; }
        public long DispatchBillnumberID { get; set; }

        /// <summary>
        /// The only property in this file marked with IgnoreColumnAttribute, so whatever reads that
        /// attribute treats it apart from the rest.
        /// </summary>
        [IgnoreColumnAttribute]
        public int IsHandOverRefer { get; set; }

    }
}
