/*
 * Defines the data shapes of self-made plan bills: the header DTO posted to Save, with its
 * validation rules and nested detail rows; a mapper that binds that DTO to its bill type; and the
 * flat detail row that LoadBill returns. Save recomputes several input fields, namely Comment,
 * TotalQty, and for new bills MakerName and ImportType, plus each detail's BillType and SID, so
 * client values for these are not final. The load row adds read-side columns and fixed
 * user-defined slots, typed by slot number.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePlan
{
    /// <summary>
    /// Besides the property attributes, two validator types are attached to the whole DTO.
    /// </summary>
    [Serializable]
    [Validator(typeof(SelfMadePlanOrderIndexValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SelfMadePlanOrderIndexDto : BillInputDto, IBillIndexAgreeOn

    {
        /// <summary>
        /// Required, at most 200 characters; Save also passes it to the seed save and logs it on
        /// failure.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// Kept as a string; NewBill fills it with DateTime.Now.FormatCN(), and the same value
        /// feeds the bill-code request and the seed.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }


        public bool Draft { get; set; }
        public List<SelfMadePlanBillDetailDto> Details { get; set; }
        /// <summary>
        /// Each ID/name pair below (branch, workshop, person in charge, maker, department) checks
        /// the ID with MinValueCompare against 0 and the name with Required.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }
        [MinValueCompare(0, ErrorMessage = "生产车间不能为空！")]
        public int WID { get; set; }
        [Required(ErrorMessage = "生产车间不能为空！")]
        public string WFullName { get; set; }
        [MinValueCompare(0, ErrorMessage = "负责人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// Also appears in the comment AutoCreateComment builds.
        /// </summary>
        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// Replaced in Save by AutoCreateComment before mapping.
        /// </summary>
        public string Comment { get; set; }
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        /// <summary>
        /// The client value is discarded; Save sets it to the sum of the details' Qty.
        /// </summary>
        public decimal TotalQty { get; set; }
        public int IfAudit { get; set; }
        public int Auditor { get; set; }
        /// <summary>
        /// CreateDate and BillTime default to the moment the instance is constructed unless a value
        /// is supplied.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? AuditTime { get; set; }
        /// <summary>
        /// Passed unchanged to the attachment save as Annexids, keyed by the saved bill number.
        /// </summary>
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// Defaults to -999, and Save maps 0 to -999 for new bills, so a new bill never keeps 0
        /// here.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public bool IsStop { get; set; }
        public bool IsDone { get; set; }
        public bool IsReceive { get; set; }
        public bool IsBillRefer { get; set; }
        public DateTime BillTime { get; set; } = DateTime.Now;
        public string StopReason { get; set; } = "";

        /// <summary>
        /// Both user-defined members are mapped to entity types by Save and handed to
        /// CustomColumnsSave.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        public bool IsMRPRefer { get; set; }
    }
    /// <summary>
    /// Binds this DTO to BillType.SELFMADE_PLAYBILL_VCHTYPE for the shared bill-mapping base.
    /// </summary>
    public class SelfMadePlanBillSaveObject : BillObjectMapper<SelfMadePlanOrderIndexDto>
    {

        public SelfMadePlanBillSaveObject(SelfMadePlanOrderIndexDto dto) : base(dto)
        {

        }

        public override BillType GetBillType()
        {
            return BillType.SELFMADE_PLAYBILL_VCHTYPE;
        }
    }
    [Serializable]
    public class SelfMadePlanBillDetailDto : IDto, IModel, IBillDetailsIDAgreeOn
        , IBillDetailsIDAgreeOn<int>, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
        /// Mapped to the entity's ShowOrder during Save.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        /// <summary>
        /// BillType and SID are overwritten from the header in Save, whatever the client sends.
        /// </summary>
        public BillType BillType { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public int WID { get; set; }
        public int PID { get; set; }
        public int ItemID { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// Summed into the header TotalQty.
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "计划生产数量必须大于0！")]
        public decimal Qty { get; set; }
        public int UID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal TaskQty { get; set; }
        public string Remarks { get; set; }
        public bool IsDone { get; set; }
        public bool IsStop { get; set; }
        public decimal PlanDay { get; set; }
        public bool IsBaseUnitID { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public int CostingMethod { get; set; }
        public string WFullname { get; set; }
        public bool IsMRPRefer { get; set; }
        public bool IsBillRefer { get; set; }

    }
    /// <summary>
    /// Row type read from the detail stored procedure in LoadBill. BillType is an int here, unlike
    /// the enum in the input row, and the row adds read-side columns such as unit names, reach
    /// quantities and the task bill number.
    /// </summary>
    [Serializable]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class SelfMadePlanBill_LoadBillDto : IDto, IModel,
       IBillDetailsIDAgreeOn,
       IBillDetailsIDAgreeOn<int>,
       IPtypeEntityAgreeOn_Int,
       IPtypePropertyAgreeOn,
       IBillDetailsFloatQtyPropertyAgreeOn,
       IBillDetailsQtyPropertyAgreeOn,
       IBillUserDefineDetailsAgreeOn,
       IBillUserDefineAgreeOn,
       IBillUserDefineStringAgreeOn,
       IBillUserDefineNumberAgreeOn,
       IBillUserDefineBaseSelectorAgreeOn
    {
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int WID { get; set; }
        public string WFullname { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public int ItemID { get; set; }
        public string MUnitCode { get; set; }
        public int ItemTypeID { get; set; }
        public string ItemName { get; set; }
        public decimal Qty { get; set; }
        public int UID { get; set; }
        public string Unit { get; set; }
        public bool IsBaseUnitID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal TaskQty { get; set; }
        public decimal TaskFloatQty { get; set; }
        public string Remarks { get; set; }
        public bool IsDone { get; set; }
        public bool IsStop { get; set; }
        public string StopReason { get; set; }
        public decimal PlanDay { get; set; }
        public int FloatUID { get; set; }
        public string FloatUnit { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public bool IsBillRefer { get; set; }
        public bool IsMRPRefer { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public int CostingMethod { get; set; }
        public decimal ReachQty { get; set; }
        public decimal ReachFloatQty { get; set; }
        public string TaskBillNo { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// LoadBill sets this to 0 on every row before binding custom columns.
        /// </summary>
        public int InOrOut { get; set; }
        //自定义列
        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }
        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// Slots 16 to 25 are nullable decimals.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// Slots 26 to 31 are nullable ints, each with a matching BillDIYFullname string below.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Slot 32 is a string again, like slots 1 to 15.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// Name slots exist only for the integer slots 26 to 31.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }


    }
}
