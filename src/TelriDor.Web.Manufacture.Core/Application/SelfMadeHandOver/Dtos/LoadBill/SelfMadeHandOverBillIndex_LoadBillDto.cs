/*
 * Shapes a loaded self-made hand-over bill as a three-level tree with no logic of its own.
 * SelfMadeHandOverBillIndex_LoadBillDto holds the header and a list of
 * SelfMadeHandOverBillDetail_LoadBillDto rows. Each row holds
 * Bill_SelfMadeHandOverBill_MultiHandOver_LoadBillDto records, and each record holds
 * Bill_SelfMadeHandOverBill_MultiHandOver_Qty_LoadBillDto splits by work group and employee. Every
 * collection property starts null, so readers must check before iterating. Most referenced
 * entities appear as an integer ID with FullName and UserCode text, so the display text travels
 * with the key.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill
{

    /// <summary>
    /// One line of the loaded bill, repeating the bill-level BillType, BillCode and IfAudit on each
    /// row. Anything the two agreement interfaces require that is not declared here comes from
    /// BillBase_DetailsModel.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeHandOverBillDetail_LoadBillDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int
    {
        public int BillType { get; set; }
        public string BillCode { get; set; }
        public int IfAudit { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int PID { get; set; }
        public string PUserCode { get; set; }
        public string PFullName { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public string BUserCode { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public string WUserCode { get; set; }
        /// <summary>
        /// NextWID and NextProcedureID, each with its own FullName and UserCode text, sit beside
        /// the current workshop and procedure, so one row carries both the current and the next of
        /// each.
        /// </summary>
        public int NextWID { get; set; }
        public string NextWFullName { get; set; }
        public string NextWUserCode { get; set; }
        public int WorkGroupID { get; set; }
        public string WorkGroupFullName { get; set; }
        public string WorkGroupUserCode { get; set; }
        public int EquipmentID { get; set; }
        public string EquipmentFullName { get; set; }
        public string EquipmentUserCode { get; set; }
        public int ProcedureID { get; set; }
        /// <summary>
        /// Unprefixed FullName and UserCode sit with ProcedureID the way NextFullName and
        /// NextUserCode sit with NextProcedureID. The product's text is in the separate PFullName
        /// and PUserCode.
        /// </summary>
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int NextProcedureID { get; set; }
        public string NextFullName { get; set; }
        public string NextUserCode { get; set; }
        public int ProcedureType { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public string MUnitCode { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public int ProcedureOrder { get; set; }
        public string GoodsNumber { get; set; }
        public int HandOverEID { get; set; }
        public string HandOverEFullName { get; set; }
        public string HandOverEUserCode { get; set; }
        public int ReceiveEID { get; set; }
        public string ReceiveEFullName { get; set; }
        public string ReceiveEUserCode { get; set; }
        /// <summary>
        /// Quantities are decimal, so fractional amounts load without rounding. No rule in this
        /// class ties receive, hand-over, report, qualified, scrap and concession figures to one
        /// another.
        /// </summary>
        public decimal ReceiveQty { get; set; }
        public decimal ProductReceiveQty { get; set; }
        public decimal HandOverQty { get; set; }
        public decimal ReportQty { get; set; }
        public decimal Qty { get; set; }
        public decimal RetainQty { get; set; }
        public decimal QualifiedQty { get; set; }
        public decimal SelfMadeScrapQty { get; set; }
        public decimal MaterialScrapQty { get; set; }

        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// The Sum* scrap totals are stored, not computed from Details, so whoever fills this row
        /// must keep them consistent with the nested records.
        /// </summary>
        public decimal SumMaterialScrapQty { get; set; }
        public decimal SumSelfMadeScrapQty { get; set; }
        public decimal SumScrapQty { get; set; }
        public string Remarks { get; set; }
        public bool AllowOverMove { get; set; }
        public string AllowOverMovestr { get; set; }
        public string CustomAssistantUnit { get; set; }
        /// <summary>
        /// The list of assistant units is filled independently of the single CustomAssistantUnit
        /// string and starts null.
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }

        public List<Bill_SelfMadeHandOverBill_MultiHandOver_LoadBillDto> Details { get; set; }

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
        public long FromDispatchBillID { get; set; }
        /// <summary>
        /// Order, plan, task and dispatch bill references are strings here, unlike the numeric
        /// FromBillNumberID and FromBillID, and each is paired with its bill code.
        /// </summary>
        public string OrderBillnumberId { get; set; }
        public string OrderBillCode { get; set; }
        public string PlanBillnumberId { get; set; }
        public string PlanBillCode { get; set; }
        public string TaskBillnumberId { get; set; }
        public string TaskBillCode { get; set; }
        public string DispatchBillnumberId { get; set; }
        public string DispatchBillCode { get; set; }
        public bool IsTicketRefer { get; set; }
        public int PricingType { get; set; }

        public int Maker { get; set; }
        public string HandOverStr { get; set; }
        public string RegisterStr { get; set; }

        public string HandOverState { get; set; }

        public string ImageUrl { get; set; }
        /// <summary>
        /// 带出图片
        /// </summary>
        public int WithPic { get; set; }

        public bool IsExistHandOver { get; set; }
    }

    /// <summary>
    /// A single hand-over record under a detail row: ID is its own key, BillNumberID, BillID and
    /// BillType tie it to the bill, and the hand-over and receiving employees each come as ID,
    /// FullName and UserCode.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class Bill_SelfMadeHandOverBill_MultiHandOver_LoadBillDto
    {
        public long BillNumberID { get; set; }

        public int BillType { get; set; }
        public long BillID { get; set; }
        public long ID { get; set; }
        public int PID { get; set; }
        public int ReceiveEID { get; set; }
        public string ReceiveEFullName { get; set; }
        public string ReceiveEUserCode { get; set; }
        public int HandOverEID { get; set; }
        public string HandOverEFullName { get; set; }
        public string HandOverEUserCode { get; set; }
        public decimal HandOverQty { get; set; }
        public decimal ReportQty { get; set; }
        public decimal Qty { get; set; }
        public decimal QualifiedQty { get; set; }
        public decimal SelfMadeScrapQty { get; set; }
        public decimal MaterialScrapQty { get; set; }
        public decimal ConcessionQty { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Nullable, so a record may load with no hand-over time and readers must check HasValue.
        /// </summary>
        public DateTime? HandOverTime { get; set; }


        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBilltype { get; set; }
        public int Maker { get; set; }
        public string MakerFullName { get; set; }
        public string MakerUserCode { get; set; }

        /// <summary>
        /// Third level: this record's quantity splits, null until assigned.
        /// </summary>
        public List<Bill_SelfMadeHandOverBill_MultiHandOver_Qty_LoadBillDto> Details { get; set; }
        public string HandOverStr { get; set; }
        public string RegisterStr { get; set; }

        /// <summary>
        /// 是否已经交接
        /// </summary>
        public bool IsHandOver { get; set; }

        public int __RowIndex { get; set; }
    }

    /// <summary>
    /// Splits one hand-over record by WorkGroupID and EID, with its own qualified, scrap and
    /// concession figures plus UsedHours and WorkGroupReportQty; MultiHandOverID is the link field
    /// to the parent record.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class Bill_SelfMadeHandOverBill_MultiHandOver_Qty_LoadBillDto
    {

        public long BillNumberID { get; set; }

        public int BillType { get; set; }
        public long BillID { get; set; }
        public long ID { get; set; }
        public long MultiHandOverID { get; set; }
        public int WorkGroupID { get; set; }
        public int EID { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public decimal QualifiedQty { get; set; }
        public decimal SelfMadeScrapQty { get; set; }
        public decimal MaterialScrapQty { get; set; }
        public decimal ConcessionQty { get; set; }
        public decimal UsedHours { get; set; }
        public int PricingType { get; set; }
        public decimal WorkGroupReportQty { get; set; }

        public int __RowIndex { get; set; }

    }

    /// <summary>
    /// Header of the loaded bill, with the SID, WID, EID and DID keys and their FullName text,
    /// audit state, attachments, and the user-defined header and detail data alongside the row
    /// list.
    /// </summary>
    public class SelfMadeHandOverBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn, IBillUserDefineIndexAgreeOn
    {
        public int GridType { get; set; }
        public List<SelfMadeHandOverBillDetail_LoadBillDto> Details { get; set; }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }

        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }

        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        public DateTime? AuditTime { get; set; }
        public string FileIDList { get; set; }
        public bool WithFile { get; set; }
        public int HandOverType { get; set; }
        public int TenantId { get; set; }
        public int CurrentEID { get; set; }
        /// <summary>
        /// -999 is the starting value when nothing sets ImportType; the save header starts with the
        /// same value.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public string AuditorName { get; set; }
        public bool IsTicketRefer { get; set; }
        /// <summary>
        /// A newly built load header counts as a draft until Draft is set false; on the save header
        /// Draft starts false instead.
        /// </summary>
        public bool Draft { get; set; } = true;
    }
}
