using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Core.Expense.SharedFeeBill.Domain;
using TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos
{
    /// <summary>
    /// 费用与采购关联单据表头
    /// </summary>
    [CreateMapTo(typeof(SharedFeeBillEntity))]
    [Validator(typeof(SharedFeeBillHeaderValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SharedFeeBillInput: BillEntityDto
    {
        #region 属性
        /// <summary>
        /// 序号标识
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 主要单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 制单人姓名
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 登账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 摘要说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 批注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否暂存
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核标识 如价格保护 为1表示所有的检查都需要进行审批
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 蓝字标识 
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 直接 按实际商品均摊，间接 按来源商品百分比均摊。
        /// </summary>
        public int? ShareMode { get; set; }

        /// <summary>
        /// 核销标志
        /// NULL 不需核销
        /// 0 未核销
        /// 1 部分核销
        /// 2 全部核销
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// Write-off date; paired with WriteOff above.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 操作日期时间。红蓝冲变为开单的时间
        /// </summary>
        public DateTime BillTime { get; set; }

        /// <summary>
        /// 本币分摊金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 原币分摊金额
        /// </summary>
        public decimal NTotalMoney { get { return TotalMoney; } }

        /// <summary>
        /// 费用明细
        /// </summary>
        public List<SharedFeeBillFeeDetailInput> Details { get; set; }

        /// <summary>
        /// 来源单据明细
        /// </summary>
        public List<SharedSourceBillDetailInput> SourceDetails { get; set; }

        /// <summary>
        /// 自定义单据表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义单据表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<SharedSourceFeeBillDetailInput> FeeDetails { get; set; }

        /// <summary>
        /// 单据数据来源 -999 手工输入 100 excel导入
        /// </summary>
        public int? ImportType { get; set; } = -999;

        #endregion
    }

    /// <summary>
    /// One fee line being shared out; its Total per FeeAID must match the summed TotalFee of the
    /// FeeDetails rows with that FeeAID.
    /// </summary>
    [CreateMapTo(typeof(SharedFeeBillFeeDetailEntity))]
    public class SharedFeeBillFeeDetailInput
    {
        #region 字段
        /// <summary>
        /// Zero-based grid row index; validators add 1 when reporting it.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 序号标识
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据标识
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 关联单据序号标识
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 关联标识
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 关联单据主表主键
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 表体标识（主键）
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 蓝字标识
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 明细行号
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// 科目标识  费用科目
        /// </summary>
        public int FeeAID { get; set; }

        /// <summary>
        /// Line-level draft flag, kept alongside the bill-level Draft.
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 分支机构。多商户对应的经销商。
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 本币总金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 可分摊费用金额
        /// </summary>
        public decimal NexpenseTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        #endregion
    }

    /// <summary>
    /// One source line that receives shared cost; its Total must be non-zero.
    /// </summary>
    [CreateMapTo(typeof(SharedSourceBillDetailEntity))]
    public class SharedSourceBillDetailInput
    {
        #region 字段
        /// <summary>
        /// Zero-based grid row index; validators add 1 when reporting it.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 序号标识
        /// </summary>
        public long? BillNumberID { get; set; }

        /// <summary>
        /// 单据标识
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 关联单据序号标识 
        /// 所属单据序号标识，源序号。
        /// </summary>
        public long? FromBillNumberID { get; set; }

        /// <summary>
        /// 进货关联单据主表主键
        /// </summary>
        public int? FromBillID { get; set; }

        /// <summary>
        /// 关联标识
        /// 所属单据主单据类型。主要单据的类型。
        /// </summary>
        public int? FromBillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }


        /// <summary>
        /// 表体标识（主键）
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 本币本次分摊费用金额。
        /// 分摊金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 明细行号
        /// </summary>
        public int? ShowOrder { get; set; }

        /// <summary>
        /// Line-level draft flag, kept alongside the bill-level Draft.
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 蓝字标识
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 分支机构编号
        /// </summary>
        public int SID { get; set; }
        #endregion
    }

    /// <summary>
    /// Per-fee share of one destination line; grouped by FeeAID and compared against the fee lines'
    /// totals.
    /// </summary>
    [CreateMapTo(typeof(SharedSourceFeeBillDetailEntity))]
    public class SharedSourceFeeBillDetailInput
    {
        /// <summary>
        /// Zero-based grid row index; used to point a mismatch error at a row in the product grid.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 序号标识
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据标识
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据主表主键
        /// 分摊目的单据的主键
        /// </summary>
        public long BillID { get; set; }

        /// <summary>
        /// 表体明细主键
        /// 分摊目的单据的表体明细主键
        /// </summary>
        public long FeeDetailID { get; set; }

        /// <summary>
        /// 费用科目编号
        /// </summary>
        public int FeeAID { get; set; }

        /// <summary>
        /// 本次分摊费用金额。
        /// 按照每一条费用的本身的比例均摊。
        /// </summary>
        public decimal TotalFee { get; set; }
    }
}
