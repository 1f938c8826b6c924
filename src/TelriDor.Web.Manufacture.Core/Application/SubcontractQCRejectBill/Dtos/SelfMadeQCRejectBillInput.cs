/*
 * Holds the data shapes for a subcontract QC reject bill. There is a load request that names a
 * source bill and its rows, a save input with header fields and detail rows, and header and detail
 * output shapes. The save input is checked by SubcontractQCRejectBillValidator and
 * BillDefineValidator. Its detail rows carry From* fields that link each row back to the bill and
 * failed-inspection row it was generated from. The validator uses FromFailBillID to refuse a new
 * bill for a failed row that already has a reject bill. Both output classes are marked EntityClass
 * with LowerCaseKey = true.
 */
using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos.Validation;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCRejectBill.Domain;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos
{
    /// <summary>
    /// Request parameters: a bill identity (BillNumberId with BillType), a list of detail IDs, and
    /// handler, department and dealing-unit IDs.
    /// </summary>
    public class LoadSubcontractQCBillInputDto : IDto
    {
        public long BillNumberId { get; set; }

        /// <summary>
        /// No default is assigned here, so Ids stays null unless the caller sets it.
        /// </summary>
        public List<Int32> Ids { get; set; }

        public Int32 BillType { get; set; }

        /// <summary>
        /// 要显示的单据类型
        /// </summary>
        public Int32 FromBillType { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public Int32 EID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public Int32 DID { get; set; }

        public Int32 DealBID { get; set; }

        public List<long> FromOrderBillnumberIds { get; set; }   //放入一张生产任务单而减的工序合格单之生产任务单的billnumberid

    }

    //验证器注解部分
    [ValidatorAttribute(typeof(SubcontractQCRejectBillValidator))]
    [Validator(typeof(BillDefineValidator))] //业务参数
    public class SubcontractQCRejectBillInput : BillInputDto
    {


        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public String BillDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public String BillCode { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public Int32 SID { get; set; }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public String SFullName { get; set; }
        /// <summary>
        /// 委外加工单位
        /// </summary>
        [Required(ErrorMessage = "委外加工单位不能为空！")]
        public Int32 DealBID { get; set; }
        /// <summary>
        /// 委外加工单位名称
        /// </summary>
        public String DealBName { get; set; }


        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public Int32 EID { get; set; }

        /// <summary>
        /// 经手人姓名
        /// </summary>
        public String EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public Int32 DID { get; set; }

        /// <summary>
        /// 部门姓名
        /// </summary>
        public String DFullName { get; set; }

        /// <summary>
        /// 制单时填写表计总数量
        /// </summary>
        public Decimal? TotalQty { get; set; }
        /// <summary>
        /// 审核标识
        /// </summary>
        public Int32 IfAudit { get; set; }

        /// <summary>
        /// 制单人姓名
        /// </summary>
        public String MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public Int32 Reviser { get; set; }

        /// <summary>
        /// 修改人姓名
        /// </summary>
        public String ReviserName { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }
        /// <summary>
        /// 说明栏
        /// </summary>
        public String Explain { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// Optional user-defined header and detail values. They travel with the bill but are not
        /// checked by SubcontractQCRejectBillValidator.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        public Int32 Maker { get; set; }


        /// <summary>
        /// 是否草稿
        /// </summary>
        public Boolean Draft { get; set; }

        /// <summary>
        /// Starts as an empty list. If a caller never sets it, ValidateDetail sees zero rows and
        /// reports the empty-details error instead of failing on a null list.
        /// </summary>
        public List<SubcontractQCRejectBillInputDetail> Details { get; set; } = new List<SubcontractQCRejectBillInputDetail>();

        public string FileIDList { get; set; }

        /// <summary>
        /// These header-level source fields are separate from each detail row's own From* fields.
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// Typed as long here, while the detail row's FromBillType is Int32, so values copied
        /// between them need a conversion.
        /// </summary>
        public long FromBillType { get; set; }

        //查找引用修改 或是 扫码枪收拒品
        public Int32 ImportType { get; set; } = -999;

        /// <summary>
        /// Set to the server's local time when the object is constructed, not when the bill is
        /// saved.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
    }

    /// <summary>
    /// CreateMapTo declares a mapping from this row to BuyQCRejectBillDetailEntity. Renaming a
    /// property here can change what that mapping fills.
    /// </summary>
    [CreateMapTo(typeof(BuyQCRejectBillDetailEntity))]
    public class SubcontractQCRejectBillInputDetail
    {
        /// <summary>
        /// Zero-based grid position, used only for error messages. The validator adds 1, so
        /// __RowIndex 2 is reported as row 3.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据标识ID
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 详细ID单据内递增
        /// </summary>
        public Int32? ID { get; set; }


        /// <summary>
        /// 数量
        /// </summary>
        public Decimal Qty { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public Int32 PID { get; set; }

        /// <summary>
        /// The validator passes FullName to the product check under the field name "usercode", so
        /// product errors point at the code column.
        /// </summary>
        public String FullName { get; set; }

        public string UserCode { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public Decimal FloatQty { get; set; }

        public string Remarks { get; set; } = "";

        //------------------------生成单据相关属性-----------------
        /// <summary>
        /// 来源单据标识ID
        /// </summary>
        public Int64 FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据内递增ID
        /// </summary>
        public Int32 FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public Int32 FromBillType { get; set; }

        /// <summary>
        /// 来源失败单据内递增ID
        /// </summary>
        public Int32 FromFailBillID { get; set; }
        /// <summary>
        /// Display position of the row. Nothing in the validator reads it.
        /// </summary>
        public Int32 ShowOrder { get; set; }
    }

    /// <summary>
    /// Header shape for reading a stored reject bill. Several types differ from
    /// SubcontractQCRejectBillInput: BillDate is DateTime rather than string, and Draft is a
    /// nullable Int32 rather than Boolean.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractQCRejectBillOutput
    {
        /// <summary>
        /// 单据标识ID
        /// </summary>
        public Int64 BillNumberID { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public Int32 SID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        public String BillCode { get; set; }

        public Int32 EID { get; set; }
        public String EFullName { get; set; }

        public Int32 DID { get; set; }
        public String DFullName { get; set; }
        /// <summary>
        /// The header carries both DealBName and DealBFullName for the dealing unit.
        /// </summary>
        public String DealBName { get; set; }
        public Int32 DealBID { get; set; }
        /// <summary>
        /// 详细
        /// </summary>
        public List<SubcontractQCRejectBillDetail> Details { get; set; }

        public String DealBFullName { get; set; }
        /// <summary>
        /// Nullable because the stored draft flag may be missing. Converting it to the input's
        /// Boolean Draft needs explicit handling of null.
        /// </summary>
        public Int32? Draft { get; set; }

        public Int32 Maker { get; set; }
        public String MakerName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 说明栏
        /// </summary>
        public String Explain { get; set; }

        public Int32 Reviser { get; set; }
        public String ReviserName { get; set; }

        /// <summary>
        /// Unlike the input, which defaults ImportType to -999, this keeps whatever value the read
        /// supplies, or 0.
        /// </summary>
        public Int32 ImportType { get; set; }
        public Int32 WithFile { get; set; }
    }

    /// <summary>
    /// Detail shape for reading a stored reject-bill row. It implements IDto and four agreement
    /// interfaces, so members that satisfy those interfaces can't be renamed or retyped without
    /// breaking them.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractQCRejectBillDetail : IDto,
        IBillDetailsIDAgreeOn,
        IBillDetailsFloatQtyPropertyAgreeOn,
        IBillDetailsQtyPropertyAgreeOn,
        IPtypeEntityAgreeOn_Int
    {

        public Int64 BillNumberID { get; set; }
        public Int32 BillType { get; set; }
        public Int32 ID { get; set; }

        public string BillCode { get; set; }

        public string OrderBillCode { get; set; }
        /// <summary>
        /// The order bill's ID and type are strings here, while the subcontract task and PQ send
        /// bills use Int64/Int32 for the same pair.
        /// </summary>
        public String OrderBillNumberID { get; set; }
        public String OrderBillType { get; set; }

        public string SubcontractTaskBillCode { get; set; }
        public Int64 SubcontractTaskBillNumberID { get; set; }
        public Int32 SubcontractTaskBillType { get; set; }

        public string GoodsNumber { get; set; }
        public String ProduceDate { get; set; }
        public String ValidDate { get; set; }

        /// <summary>
        /// Same source link as on SubcontractQCRejectBillInputDetail: source bill, source row, and
        /// failed-inspection row.
        /// </summary>
        public Int64 FromBillNumberID { get; set; }
        public Int32 FromBillID { get; set; }
        public Int32 FromFailBillID { get; set; }
        /// <summary>
        /// 来源单据类型【前端是枚举类型】
        /// </summary>
        public Int32 FromBillType { get; set; }
        /// <summary>
        /// 来源单据编码
        /// </summary>
        public string FromBillCode { get; set; }

        public string SubcontractPQSendBillCode { get; set; }
        public Int64 SubcontractPQSendBillNumberID { get; set; }
        public Int32 SubcontractPQSendBillType { get; set; }

        public Int32 PID { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }

        public Int32 CostingMethod { get; set; }
        public Int32 IfSerial { get; set; }

        public Int32 SerialLength { get; set; }

        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }

        public Int32 ItemTypeID { get; set; }
        public Int32 ItemID { get; set; }

        public String ItemName { get; set; }
        public Int32 UID { get; set; }

        public String Unit { get; set; }

        public String FloatUnit { get; set; }
        public Int32 FloatUID { get; set; }

        public Decimal Qty { get; set; }
        public Decimal FloatQty { get; set; }
        /// <summary>
        /// Stored alongside Qty and FloatQty. This code does not derive any of the three from the
        /// others.
        /// </summary>
        public Decimal FloatUnitRate { get; set; }

        public String FailResult { get; set; }

        public String Remarks { get; set; }
    }
}
