/*
 * Request DTO for one cost-price adjustment bill: header fields, detail rows and user-defined
 * data. Its attributes map it to AdPriceBillEntity and attach three validators, and Required and
 * StringLength annotations mark the mandatory header fields. AdPriceBillAppService reads it in
 * Save, Pass and Auditing. During PrepareData it also writes back into it: Maker, makername,
 * TotalQty, TotalMoney, NTotalMoney and Comment are all overwritten before mapping. The nested
 * Details list must not be empty, because PrepareData reads Details[0].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos
{
    /// <summary>
    /// Save and Pass check input.IsValid before any other step and return its AsResult output on
    /// failure. Auditing skips that check.
    /// </summary>
    [CreateMapTo(typeof(AdPriceBillEntity))]
    [Validator(typeof(AdPriceBillHeaderValidator))]
    [Validator(typeof (AdPriceBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class AdPriceBillInput : BillEntityDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        ///  单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        ///  单据号码
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        ///  单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        ///  经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// Used as the last placeholder of the generated comment when Comment is empty and
        /// AutoCreateResume is on.
        /// </summary>
        public string EFullName { get; set; }


        /// <summary>
        ///  仓库
        /// </summary>
        [Required(ErrorMessage = "调价仓库不能为空！")]
        public int? KID { get; set; }

        /// <summary>
        /// Name fields like this one sit next to their IDs. The service does not read them, and
        /// only the IDs carry Required.
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        ///  部门ID
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        ///  分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }


        /// <summary>
        /// 截止日期
        /// </summary>
        public string OutputDeadLine { get; set; }

        /// <summary>
        /// 相关附件文档编号集，用于查找关联的文件信息
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// Input to DealChecke. When it is not empty, FetchCheckeId replaces it with the name it
        /// returns and sets Maker to the matching ID.
        /// </summary>
        public string makername { get; set; }

        /// <summary>
        /// 修改人/复核人
        /// </summary>
        public int? Reviser { get; set; }

        public string ReviserName { get; set; }

        /// <summary>
        /// 处理人/过账人
        /// </summary>
        public int? Poster { get; set; }
        public string PosterName { get; set; }

        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核日期或复核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 处理时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 单据总金额
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// CaculateMoney sets this to the same sum of rounded ChangeTotal values as TotalMoney.
        /// Auditing passes it, or 0 when null, to every operation log it writes.
        /// </summary>
        public decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
        public int? Period { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态：默认0已审核，1待审核，2审核不通过，3审核作废
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 红字
        /// </summary>
        public int? RedWord { get; set; }


        public int? StockType { get; set; }

        /// <summary>
        /// 成本价调整方式
        /// </summary>
        public int? AdjustPriceType { get; set; }

        public int? WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }
        
        /// <summary>
        /// 审核或复核后修改标识
        /// </summary>
        public bool IsRevisedAfterChecked { get; set; }

        public bool IsAppended { get; set; }

        public DateTime BillTime { get; set; }
        
        /// <summary>
        /// Defaults to -999 for a new instance. AdPriceBillAppService never reads it.
        /// </summary>
        public int? ImportType { get; set; } = -999;

        public int PrePriceNum { get; set; }

        public bool SkipCostPrice { get; set; } = false;

        public int AdjustType { get; set; } = 0;

        /// <summary>
        /// 明细
        /// </summary>
        public List<AdPriceBillInputDetail> Details { get; set; }

        
        /// <summary>
        /// 自定义显示符合条件的自定义数据
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义显示符合条件的明细自定义数据
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
    }
}
