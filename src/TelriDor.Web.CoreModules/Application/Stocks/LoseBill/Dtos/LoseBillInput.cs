/*
 * Holds a loss bill submitted for saving: header fields, a multi-account split list, detail rows,
 * and import, skip and custom-definition options. It maps to LoseBillEntity and has three
 * validators attached. LoseBillHeaderValidator reads the branch, outgoing warehouse, handler,
 * department and account-split fields. LoseBillDetailValidator reads the rows together with
 * BillType, Draft and KOutID. BillDefineValidator is attached as well. The [Required] and
 * StringLength annotations add field-level checks on top of these.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos
{
    [CreateMapTo(typeof(LoseBillEntity))]
    [Validator(typeof(LoseBillHeaderValidator))]
    [Validator(typeof(LoseBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class LoseBillInput : BillEntityDto
    {
        public long BillNumberId { get; set; }
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// A BillCode longer than 200 characters fails the StringLength check, so a 201-character
        /// code is rejected with the length message.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！"),StringLength(200,ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// LoseBillDetailValidator casts this to int and passes it to the product check on every
        /// row.
        /// </summary>
        public BillType BillType { get; set; }
        public int? BID { get; set; }
        public string BFullName { get; set; }
        public int? DealBID { get; set; }
        public string DealBName { get; set; }
        /// <summary>
        /// [Required] on a nullable int rejects only null, so an EID of 0 passes here and is left
        /// to the handler check in LoseBillHeaderValidator. The same holds for KOutID and SID.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        public string EFullName { get; set; }
        public int? KInID { get; set; }
        public string KInFullName { get; set; }
        /// <summary>
        /// KOutID is used twice: the header validator checks the warehouse together with SID, and
        /// the detail validator checks each row's cargo slot against it, using 0 when it is null.
        /// </summary>
        [Required(ErrorMessage = "出库仓库不能为空！")]
        public int? KOutID { get; set; }
        public string KOutFullName { get; set; }
        public int? DID { get; set; }
        public string DFullName { get; set; }
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        public string SFullName { get; set; }
        public int? Maker { get; set; }
        public string MakerName { get; set; }
        public int? Reviser { get; set; }
        public int? Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// These DateTime fields are not nullable, so any one not set keeps DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        public decimal? TotalMoney { get; set; }
        public decimal? TotalQty { get; set; }
        public int? Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        /// <summary>
        /// Draft is passed to the per-row product and batch-number checks.
        /// </summary>
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public int OtherInOutType { get; set; }
        public int? ATID { get; set; }
        public int? ARAPACID { get; set; }
        /// <summary>
        /// 核销状态 0 未生成凭证 1 已生成凭证
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        /// 货位状态
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 多账户分摊表
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 报损单表体
        /// </summary>
        public List<LoseBillInputDetail> Details { get; set; }

        /// <summary>
        /// 导入单据类型
        /// </summary>
        public int? ImportType { get; set; } = -999;
        /// <summary>
        /// 是否跳过 成本价验证逻辑，默认为FALSE
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;
        /// <summary>
        /// 是否需要自定义单据头部
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 是否需要自定义单据表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 是否跳过虚拟库存设置，默认会检查，以下情况可跳过
        /// 1.通过接口判断是否需要跳过，调用方应该在调用时可智能判断是否需要带虚拟库存参数
        /// 1. 通过从调拨生成的
        /// 2. 通过零售单反审核生成的
        /// </summary>
        public bool SkipVirtualStock { get; set; } = false;

        /// <summary>
        /// 附件列表ID 多个，逗号分隔
        /// </summary>
        public string FileIDList { get; set; }
    }
}
