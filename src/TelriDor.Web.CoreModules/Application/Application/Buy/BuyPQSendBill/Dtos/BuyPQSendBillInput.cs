using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CommonModules.Validation.UserParam;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos
{
    /// <summary>
    /// Both validators are attached to this input: BuyPQSendBillValidator checks branch, handler,
    /// department, trading partner and goods, and BillDefineValidator runs alongside it.
    /// </summary>
    [Validator(typeof(BuyPQSendBillValidator))]

    [Validator(typeof(BillDefineValidator))]

    public class BuyPQSendBillInput : BillInputDto
    {
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 单据号码
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }
        /// <summary>
        /// 分支机构 ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// 分店名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 往来单位 ID
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int DealBID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 经手人 ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门 ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 制单人姓名
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// The maker's ID carries no Required attribute, so a missing value arrives as zero rather
        /// than failing validation.
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 批注（备注）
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
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// Defaults to the server clock when the object is created, so a bill that never sets it is
        /// stamped with the moment the request was bound, not the bill date.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// The header part of the user-defined fields travels separately from the line part held in
        /// UserDefineDetail.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 商品列表
        /// </summary>
        public List<BuyPQSendBillInputDetail> Details { get; set; } = new List<BuyPQSendBillInputDetail>();
        /// <summary>
        /// 是否临时保存
        /// </summary>
        public bool Draft { get; set; }
       
        /// <summary>
        /// 附件list
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// The default of -999 is what an unset import type looks like; the output carries the same
        /// default, so both sides agree on it.
        /// </summary>
        public int ImportType { get; set; } = -999;

    }



    /// <summary>
    /// 明细
    /// </summary>
    public class BuyPQSendBillInputDetail 
    {
        /// <summary>
        /// Zero-based row position from the grid; the validator adds 1 when it reports an error, so
        /// row 0 is shown as row 1.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据流水号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 明细Id
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 成本方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 送检方式
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 送检基数
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 物料记录Id
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>

        public string Remarks { get; set; } = "";
        /// <summary>
        /// 批号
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
        /// 浮动数量UID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnitMsg { get; set; } = "";
        /// <summary>
        /// 是否临时
        /// </summary>

        public bool Draft { get; set; }
        /// <summary>
        /// 来源单号ID属性
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// Together with FromBillNumberID these identify the source bill a line was brought in
        /// from.
        /// </summary>
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        /// <summary>
        /// Display order of the line within the bill.
        /// </summary>
        public int ShowOrder { get; set; }
    }
}
