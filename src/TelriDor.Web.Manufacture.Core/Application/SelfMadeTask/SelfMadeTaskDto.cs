/*
 * Carries a self-made task bill between the client and the save logic.
 * SelfMadeTaskOrderIndex_SaveDto holds the bill header and its Products, Details and Procedure row
 * lists, and the two row types carry product lines and material lines. The header is checked in
 * two layers: the data annotations on its own properties, and the SelfMadeTaskDtoValidator and
 * BillDefineValidator types named on the class. The row types take part in shared bill handling
 * through the AgreeOn interfaces they implement, so their property names and types must keep
 * matching those contracts. Several properties carry initializers that supply a value whenever
 * incoming data leaves them unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    #region - SelfMadeTaskBillDetail_SaveDto -

    /// <summary>
    /// Material row of the task. Unlike the product row, it also implements the MQty contract and
    /// IDto, so it carries MUID, MQty and MUnitRate besides the float unit fields.
    /// </summary>
    [Serializable]
    public class SelfMadeTaskBillDetail_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn, IDto
    {
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        /// <summary>
        /// KID is the only row field with a validation attribute. Its message reports a value
        /// failing the 0 bound as empty, so every material row is expected to arrive with KID
        /// filled.
        /// </summary>
        [MinValueCompare(0 ,ErrorMessage ="不能为空！")]
        public int KID { get; set; }
        public string KFullname { get; set; }
        public int CargoID { get; set; }
        public int PID { get; set; }
        public int ItemID { get; set; }
        public string GoodsNumber { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        /// <summary>
        /// The quantity and rate fields are decimal, so conversions through MUnitRate and
        /// FloatUnitRate keep exact decimal fractions rather than binary floating values.
        /// </summary>
        public decimal Qty { get; set; }
        public int UID { get; set; }
        public decimal MaterialQty { get; set; }
        public decimal MaterialBackQty { get; set; }
        public decimal UseQty { get; set; }
        public string Remarks { get; set; }
        public int MUID { get; set; }
        public bool IsBaseUnitID { get; set; }
        public decimal MQty { get; set; }
        public decimal MUnitRate { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public int __RowIndex { get; set; }
        public int RelativeProductRowID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string CargoFullName { get; set; }

        #region --	消耗单新增  --	

        /// <summary>
        /// 物料来源
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// 参考用量
        /// </summary>
        public decimal BomRefQty { get; set; }

        /// <summary>
        /// 生产车间ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 生产车间名称
        /// </summary>
        public string WFullname { get; set; }
        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        #endregion 

        /// <summary>
        /// 来源单据明细ID（所属产品的来源行）
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 所属产品的完工类型
        /// </summary>
        public string FinishType { get; set; } = "0";
    }

    #endregion

    #region - SelfMadeTaskBill_Product_SaveDto -

    /// <summary>
    /// Product row of the task. It implements the float-quantity and quantity contracts but not the
    /// MQty one, so unlike a material row it has no MUID, MQty or MUnitRate.
    /// </summary>
    [Serializable]
    public class SelfMadeTaskBill_Product_SaveDto : IBillDetailsIDAgreeOn, IPtypeEntityAgreeOn_Int, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn
    {
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int ID { get; set; }
        public int SID { get; set; }
        public int WID { get; set; }
        public string WFullname { get; set; }
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        public string GoodsNumber { get; set; }
        public decimal Qty { get; set; }
        public int UID { get; set; }
        public int ClientBID { get; set; }
        public string ClientBFullname { get; set; }
        /// <summary>
        /// The start and end dates are nullable, so a product row may leave its schedule open, and
        /// code reading them must handle null.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Remarks { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        public int EID { get; set; }
        public decimal TaskTime { get; set; }
        public decimal ReachQty { get; set; }
        public decimal ReferQty { get; set; }
        /// <summary>
        /// These flags are plain bools with no initializer, so a row built from data that omits
        /// them starts with each one false.
        /// </summary>
        public bool IsReceive { get; set; }
        public bool IsMaterialRefer { get; set; }
        public decimal MaterialQty { get; set; }
        public bool IsBaseUnitID { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public decimal FloatQty { get; set; }
        public int __RowIndex { get; set; }
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 核算方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        #region --	生产单引入生产任务  --	

        /// <summary>
        /// 生产任务单类型
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 工价类型
        /// </summary>
        public int ProcedureType { get; set; }

        /// <summary>
        /// 流程单ID
        /// </summary>
        public int ProcedureFlowID { get; set; }

        #endregion
        /// <summary>
        /// 是否领料关闭
        /// </summary>
        public bool IsDispatchRefer { get; set; }

        /// <summary>
        /// 领料数量
        /// </summary>
        public decimal DispatchQty { get; set; }

        /// <summary>
        /// 是否制令条关闭
        /// </summary>
        public bool IsTicketRefer { get; set; }

        /// <summary>
        /// 是否派工关闭
        /// </summary>
        public bool IsPQBillRefer { get; set; }

        /// <summary>
        /// 验收是否关闭
        /// </summary>
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 是否退料单关闭
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }

        /// <summary>
        /// 剩余数量预估
        /// </summary>
        public decimal PQRatio { get; set; }

        /// <summary>
        /// 剩余数量预估 普通 按比例
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 完工类型详细 0 - 全部完工；1 - 继续完工
        /// </summary>
        public string FinishType { get; set; } = "0";
        
    }

    #endregion


    /// <summary>
    /// Validation comes from the two validator types named here together with the Required,
    /// StringLength and MinValueCompare attributes on the properties. Inheriting BillInputDto and
    /// implementing IBillIndexAgreeOn lets shared bill code treat this as a bill header.
    /// </summary>
    [Validator(typeof(SelfMadeTaskDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    [Serializable]
    public class SelfMadeTaskOrderIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// The explicit parameterless constructor still runs the property initializers.
        /// SelfMadeType, ImportType, CreateDate, BillTime, StopReason and IsMain therefore get
        /// their defaults whenever an instance is created this way.
        /// </summary>
        public SelfMadeTaskOrderIndex_SaveDto()
        {
        }

        /// <summary>
        /// 生产类型
        /// </summary>
        public int SelfMadeType { get; set; } = 1;

        /// <summary>
        /// ImportType starts at -999 rather than 0, so an unset value stays distinguishable from an
        /// explicit 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// BillCode must be present and at most 400 characters long, and each check fails with its
        /// own message.
        /// </summary>
        [Required(ErrorMessage = ("单据编号不能为空！"))]
        [StringLength(400, ErrorMessage = ("单据编号超过长度限制！"))]
        public string BillCode { get; set; }
        /// <summary>
        /// BillDate is a string, not a DateTime, so only its presence is checked here and no date
        /// format is enforced.
        /// </summary>
        [Required(ErrorMessage = ("单据日期不能为空！"))]
        public string BillDate { get; set; }

        /// <summary>
        /// Both timestamps take DateTime.Now, which is local server time, when the object is
        /// constructed. A payload that supplies them overwrites these values, and one that omits
        /// them keeps the construction time.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Products, Details and Procedure have no initializer, so they are null until filled, and
        /// code walking them must allow for null as well as empty lists.
        /// </summary>
        public List<SelfMadeTaskBill_Product_SaveDto> Products { get; set; }
        public List<SelfMadeTaskBillDetail_SaveDto> Details { get; set; }
        public List<SelfMadeTaskBillProcedure_SaveDto> Procedure { get; set; }
        /// <summary>
        /// Each required reference arrives as an id plus a name. The id is bounded at 0 by
        /// MinValueCompare and the name is checked by Required, and both report the same message,
        /// so a missing branch, manager, workshop, maker or department reads the same whichever
        /// check trips.
        /// </summary>
        [MinValueCompare(0 ,ErrorMessage ="分支机构不能为空！")]
        public int SID { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }
        [MinValueCompare(0, ErrorMessage = "负责人不能为空！")]
        public int EID { get; set; }
        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }
        [MinValueCompare(0, ErrorMessage = "生产车间不能为空！")]
        public int WID { get; set; }
        [Required(ErrorMessage = "生产车间不能为空！")]
        public string WFullName { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public int IfGetLastMatr { get; set; }
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        /// <summary>
        /// Reviser has no validation, unlike Maker, so a bill can be saved without a reviser id.
        /// </summary>
        public int Reviser { get; set; }
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        public decimal TotalQty { get; set; }
        public int IfAudit { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? AuditTime { get; set; }
        public string FileIDList { get; set; }
        public string ReviserName { get; set; }
        /// <summary>
        /// 停单
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// StopReason defaults to an empty string, so it is not null unless a caller assigns null
        /// explicitly.
        /// </summary>
        public string StopReason { get; set; } = "";
        public bool IsDone { get; set; }
        /// <summary>
        /// 是否验收关闭
        /// </summary>
        public bool IsReceive { get; set; }
        public bool IsBillRefer { get; set; }
        public bool Draft { get; set; }

        /// <summary>
        /// The user-defined header and detail fields travel alongside the bill. Neither is
        /// initialized here, so either may be null.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }


        /// <summary>
        /// 是否主计划
        /// </summary>
        public bool IsMain { get; set; } = true;




        #region --	消耗单新增  --	

        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 是否制程验收关闭
        /// </summary>
        public bool IsReceiveRefer { get; set; }

        /// <summary>
        /// 是否领料关闭
        /// </summary>
        public bool IsMaterialRefer { get; set; }


        /// <summary>
        /// 是否退料关闭
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }


        /// <summary>
        /// 是否领料关闭
        /// </summary>
        public bool IsDispatchRefer { get; set; }


        /// <summary>
        /// 是否派工关闭
        /// </summary>
        public bool IsPQBillRefer { get; set; }

        /// <summary>
        /// 是否制令条关闭
        /// </summary>
        public bool IsTicketRefer { get; set; }

        #endregion

        #region--	验收领料100集成 --	
        /// <summary>
        /// CheckIndex has no initializer and no validation attribute, so it is 0 when absent and
        /// any int passes from this DTO.
        /// </summary>
        public int CheckIndex { get; set; }
        #endregion 
    }

}
