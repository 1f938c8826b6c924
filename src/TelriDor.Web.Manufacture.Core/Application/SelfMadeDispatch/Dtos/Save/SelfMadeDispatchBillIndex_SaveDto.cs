using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save
{
    /// <summary>
    /// 自产派工发料单保存
    /// </summary>
    [Serializable]
    [Validator(typeof(SelfMadeDispatchDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SelfMadeDispatchBillIndex_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// These are the line rows. The save validator matches each one to a stored line by
        /// BillNumberID, BillType and ID, then compares IsPQBillRefer, IsHandOverRefer and
        /// IsReceiveRefer. These keys and flags must therefore come back exactly as loaded.
        /// Otherwise the save is refused as coming from a stale copy. Any linked line left out of
        /// this list is also refused.
        /// </summary>
        public List<SelfMadeDispatchBillDetail_SaveDto> Details { get; set; }
        /// <summary>
        /// These are the process-step rows. They are matched by the same three keys, and each
        /// IsTicketRefer must equal the stored value. A stored row linked to a ticket must still
        /// appear here, or the save is refused. Rows without a ticket link may be omitted.
        /// </summary>
        public List<SelfMadeDispatchBillProcedureFlow_SaveDto> ProcedureFlows { get; set; }
        /// <summary>
        /// 用户自定义表头Index集合
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 用户自定义表体Detail集合
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 自制工序用户自定义表体Detail集合
        /// </summary>
        public List<UserDefineBillDetailDto> ProcedureFlowUserDefineDetail { get; set; }
        /// <summary>
        /// 分支机构标识
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }
        /// <summary>
        /// 保管车间标识
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "生产车间不能为空！")]
        public int WID { get; set; }
        /// <summary>
        /// 保管车间名称
        /// </summary>
        [Required(ErrorMessage = "生产车间不能为空！")]
        public string WFullName { get; set; }
        /// <summary>
        /// 保管员标识
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "负责人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// 保管员名称
        /// </summary>
        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }
        /// <summary>
        /// 保管员部门标识
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        /// <summary>
        /// 保管员部门名称
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        /// <summary>
        /// 单据摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 单据备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 制单员标识
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        /// <summary>
        /// 制单员名称
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>   
        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 修订员标识
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 审核员标识
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 修订员名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 是否草稿单据
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否包含附件
        /// </summary>
        public bool WithFile { get; set; }
        /// <summary>
        /// 单据总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 合计交出数量
        /// </summary>
        public decimal HandOverQty { get; set; }
        /// <summary>
        /// 合计报废数量
        /// </summary>
        public decimal SumScrapQty { get; set; }
        /// <summary>
        /// 合计领用数量
        /// </summary>
        public decimal ReceiveQty { get; set; }
        /// <summary>
        /// 合计报工数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 是否完成
        /// </summary>
        public int IsDone { get; set; }
        /// <summary>
        /// 是否中止
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 是否交接
        /// </summary>
        public int IsHandOver { get; set; }
        /// <summary>
        /// 是否关联交接
        /// </summary>
        public int IsHandOverRefer { get; set; }
        /// <summary>
        /// 交接方式
        /// </summary>
        public int HandOverType { get; set; }
        /// <summary>
        /// 租户Id
        /// </summary>
        public int TenantId { get; set; }
        /// <summary>
        /// 导入类型 -999:正常手工制单 1:工艺路线传递 2:工时卡对应
        /// </summary>
        public int ImportType {  get; set; } = -999;
        /// <summary>
        /// 当前操作人员内码
        /// </summary>
        public int CurrentEID { get; set; }

        /// <summary>
        /// This is an explicit interface implementation. Code that sees this object only as
        /// IBillIndexAgreeOn reads and writes the BillType held in the base BillInputDto. Both
        /// views therefore share one value, and setting it through either view changes what the
        /// other returns. The validator converts this value with ToInt to select stored index and
        /// line rows, so it must match the type under which the bill was saved.
        /// </summary>
        BillType IBillIndexAgreeOn.BillType
        {
            get { return base.BillType; }
            set { base.BillType = value; }
        }

        /// <summary>
        /// This also forwards to the base BillInputDto, so both views share one BillNumberID. The
        /// validator treats an id of zero or less as a bill that has not yet been stored and skips
        /// every staleness check. Any positive id must name an existing index row that is neither
        /// approved nor stopped, or the save is refused.
        /// </summary>
        long IBillIndexAgreeOn.BillNumberID
        {
            get { return base.BillNumberID; }
            set { base.BillNumberID = value; }
        }
    }
}
