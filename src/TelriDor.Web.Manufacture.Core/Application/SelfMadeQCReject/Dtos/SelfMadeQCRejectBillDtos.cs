using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos
{
    // 生成入参
    [Serializable]
    public class GenSelfMadeQCRejectBillInput
    {
        public int BillType { get; set; }
        public int GenType { get; set; }
        public int GenBillIsPass { get; set; }
        public string GenScope { get; set; }
        public int GridCount { get; set; }
        public bool Record { get; set; }
        public string PageID { get; set; }
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int KID { get; set; }
        public string KFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public List<GenSelfMadeQCRejectBillDetail> Details { get; set; }
    }

    [Serializable]
    public class GenSelfMadeQCRejectBillDetail
    {
        public long BillNumberID { get; set; }
        public int ID { get; set; }
        public int FailType { get; set; }
        /// <summary>
        /// For 本外加 rows this holds ModBillID, otherwise BillID, so the meaning of the value depends
        /// on FailType.
        /// </summary>
        public int FailBillID { get; set; } // 对于本外加，存ModBillID，否则存BillID
        public string BillCode { get; set; }
    }

    /// <summary>
    /// Load request for inspection rows; Ids selects the rows and FromOrderBillnumberIds the source
    /// orders.
    /// </summary>
    public class LoadSelfMadeQCBillInputDto : IDto
    {
        public long BillNumberId { get; set; }
        public List<int> Ids { get; set; }
        public int BillType { get; set; }
        public int FromBillType { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        public int WID { get; set; }
        public List<long> FromOrderBillnumberIds { get; set; }
    }

    /// <summary>
    /// 保存时前端传入对象
    /// </summary>
    [Serializable]
    [ValidatorAttribute(typeof(SelfMadeQCRejectBillValidator))]
    [ValidatorAttribute(typeof(TelriDor.Web.CommonModules.Validation.UserParam.BillDefineValidator))]
    public class SelfMadeQCRejectInput : Web.Core.Billings.BillInputDto, Models.IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }

        /// <summary>
        /// 分支机构全称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 车间ID
        /// </summary>
        [Required(ErrorMessage = "车间不能为空！")]
        public int WID { get; set; }

        /// <summary>
        /// 车间全称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }

        /// <summary>
        /// 经手人全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }

        /// <summary>
        /// 部门全称
        /// </summary>
        public string DFullName { get; set; }


        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }


        /// <summary>
        /// 审核状态：0，未审核；1，审核通过3，审核不通过；5，正在审核；6，待审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 制单人全称
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 修改人全称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// User-defined header and detail values travel with the save and are not checked by
        /// SelfMadeQCRejectBillValidator.
        /// </summary>
        public Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 是否临时保存
        /// </summary>
        public bool Draft { get; set; } = false;

        /// <summary>
        /// Initialised to an empty list so Details.Count in the validator is safe unless a client
        /// explicitly sends null.
        /// </summary>
        public List<SelfMadeQCRejectBillInputDetail> Details { get; set; } = new List<SelfMadeQCRejectBillInputDetail>();

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// 附件列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 从左侧列表查询传入时需要保存的字段，并返回到OnSaving方法的Input对象中
        /// 这里是生产质检单FormData信息
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 从左侧列表查询传入时需要保存的字段，并返回到OnSaving方法的Input对象中
        /// 这里是生产质检单FormData信息
        /// </summary>
        public long FromBillType { get; set; }
        /// <summary>
        /// 来源单据流程状态（-1：默认值，1：全部生产，2：逆向生产，3：返工生产）
        /// </summary>
        public int ImportType { get; set; } = -999;

    }

    /// <summary>
    /// 保存时前端传入对象明细
    /// </summary>
    [Galbenia.AutoMappers.CreateMapTo(typeof(Domain.SelfMadeQCReject.Bill_SelfMadeQCRejectBillDetailEntity))]
    public class SelfMadeQCRejectBillInputDetail
    {
        /// <summary>
        /// Zero-based grid position; validation messages add one to show the row number.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 业务唯一ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// The enum type here differs from the int BillType used on display details; mapping
        /// between them relies on enum values.
        /// </summary>
        public Models.BillType BillType { get; set; }

        /// <summary>
        /// 自增ID
        /// </summary>
        public int? ID { get; set; }


        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// Product full name, passed to the product validator with PID so messages can name the
        /// product.
        /// </summary>
        public string FullName { get; set; }


        /// <summary>
        /// Product code; the validator reports product errors under the field name "usercode".
        /// </summary>
        public string UserCode { get; set; }


        /// <summary>
        /// 附加数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 如若生产返工/逆向实施的是返工/逆向任务，则FromBillNumberID为对应的生产返工/逆向任务单的BillNumberID，否则FromBillNumberID也都写Bill_SelfMadeQCRejectBill的BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 如若生产返工/逆向实施的是返工/逆向任务，则FromBillID为对应的生产返工/逆向任务单的ID，否则FromBillID也都写Bill_SelfMadeQCRejectBill的ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// Kept alongside FromBillNumberID and FromBillID to identify the source row's bill type.
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// Defaults to an empty string so a row saved without remarks does not carry null.
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromFailBillID { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        public int ShowOrder { get; set; }

    }

    /// <summary>
    /// 显示明细
    /// </summary>
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class SelfMadeQCRejectBillOutput
    {
        /// <summary>
        /// The ajax attribute on this class sends keys in lower case, so the client reads
        /// billnumberid, not BillNumberID.
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public Models.BillType BillType { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 车间全称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 车间ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 明细列表
        /// </summary>
        public List<SelfMadeQCRejectBillDetail> Details { get; set; }

        /// <summary>
        /// 经办人姓名
        /// </summary>
        public string DealBFullName { get; set; }

        /// <summary>
        /// 是否临时保存
        /// </summary>
        public int? Draft { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人全称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// Remark text shown with the bill header.
        /// </summary>
        public string Comment { get; set; }
        public string Explain { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 修改人全称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 单据来源
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// Int flag marking whether the bill has attachments.
        /// </summary>
        public int WithFile { get; set; }
    }

    /// <summary>
    /// 显示单据详情明细
    /// </summary>
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class SelfMadeQCRejectBillDetail :IDto,Models.IBillDetailsIDAgreeOn
    {

        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// 自增ID
        /// </summary>
        public int ID { get; set; }


        public string BillCode { get; set; }

        public string OrderBillCode { get; set; }
        /// <summary>
        /// OrderBillNumberID and OrderBillType are strings here, unlike the numeric SelfMadeTask
        /// and PQSend ids below.
        /// </summary>
        public string OrderBillNumberID { get; set; }
        public string OrderBillType { get; set; }

        public string SelfMadeTaskBillCode { get; set; }
        public long SelfMadeTaskBillNumberID { get; set; }
        public int SelfMadeTaskBillType { get; set; }

        /// <summary>
        /// 生产批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// Source row ID, paired with FromBillNumberID.
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据失败ID
        /// </summary>
        public int FromFailBillID { get; set; }
        /// <summary>
        /// Source bill type and code, shown with the source reference.
        /// </summary>
        public int FromBillType { get; set; }
        public string FromBillCode { get; set; }

        /// <summary>
        /// Reference to the quality inspection dispatch bill this row came from.
        /// </summary>
        public string SelfMadePQSendBillCode { get; set; }
        public long SelfMadePQSendBillNumberID { get; set; }
        public int SelfMadePQSendBillType { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 核算方法:0.采用全月平均法1 先进先出法 2个别计价法3实际进价
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 是否启用序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列位数
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 商品类型，true 服务类商品，false 存货类商品
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 如果商品档案启用批号管理，则是否需要在物流单据上录入批号生产日期有效日期
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 类别ID
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 所属类别
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 所属类别名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 计量单位全称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 多计量单位入库选项
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 多计量单位出库选项
        /// </summary>
        public int FloatUID { get; set; }


        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 附加数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 单位转换率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 不良数量
        /// </summary>
        public string FailResult { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

    }
}
