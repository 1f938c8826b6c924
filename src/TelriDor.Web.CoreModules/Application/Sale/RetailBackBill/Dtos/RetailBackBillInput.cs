using Galbenia.AutoMappers;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos
{
    /// <summary>
    /// 零售退货单输入
    /// </summary>
    [CreateMapTo(typeof(RetailBackBillEntity))]
    [Validator(typeof(RetailBackBillHeaderValidator))]
    [Validator(typeof(RetailBackBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class RetailBackBillInput : BillEntityDto
    {
        /// <summary>
        /// 单据号ID
        /// </summary>
        public long? BillNumberId { get; set; }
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
        /// 业务类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 是否启用了多账户结算
        /// 0 = 未启用
        /// 1=启用
        /// </summary>
        public int IfMulAccount { get; set; }
        /// <summary>
        /// 账户ID
        /// </summary>
        public int? AID { get; set; }
        /// <summary>
        /// 结算单位ID
        /// </summary>

        public int? BID { get; set; }
        /// <summary>
        /// 结算单位名称
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int? EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// 出库仓库ID
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 配送中心ID
        /// </summary>
        public Nullable<int> DID { get; set; }
        /// <summary>
        /// 配送中心名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 币别ID
        /// </summary>
        public int? CID { get; set; }
        /// <summary>
        /// 币别名称
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public int? Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// 过账人ID
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 审核次数
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 单据金额
        /// </summary>
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// 单据金额（账本币）
        /// </summary>
        public decimal? NTotalMoney { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal? DiscountMoney { get; set; }
        /// <summary>
        /// 优惠金额（账本币）
        /// </summary>
        public decimal? NDiscountMoney { get; set; }
        /// <summary>
        /// 服务费优惠金额
        /// </summary>
        public decimal? ServiceDiscountMoney { get; set; }
        /// <summary>
        /// 服务费优惠金额（账本币）
        /// </summary>
        public decimal? NServiceDiscountMoney { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// 税额（账本币）
        /// </summary>
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// 收款金额
        /// </summary>
        public decimal? TotalInMoney { get; set; }
        /// <summary>
        /// 收款金额（账本币）
        /// </summary>
        public decimal? NTotalInMoney { get; set; }
        /// <summary>
        /// 找零金额（账本币）
        /// </summary>
        public decimal? NChange { get; set; }
        /// <summary>
        /// 找零金额
        /// </summary>
        public decimal? Change { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// 抹零金额（账本币）
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// 抹零后金额
        /// </summary>
        public decimal? AfterPreference { get; set; }
        /// <summary>
        /// 小计数量
        /// </summary>
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// 扣率
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 对账期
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
        /// 红单原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核级次数：
        /// </summary>
        public int? IfAudit { get; set; }
        /// <summary>
        /// 红单标志：
        /// </summary>
        public int? RedWord { get; set; }
        /// <summary>
        /// 核价次数：
        /// </summary>
        public int? PrePriceNum { get; set; }
        /// <summary>
        /// 用于生成发票功能，是否已经生成发票
        /// </summary>
        public int? IsInvoiceRefer { get; set; }
        /// <summary>
        /// 已生成发票的金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        /// <summary>
        /// 已生成发票的金额（账本币）
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否从费控导入
        /// </summary>
        public int IsFromPos { get; set; }
        /// <summary>
        /// 科目ID
        /// </summary>
        public int? ATID { get; set; }
        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int? ARAPACID { get; set; }
        /// <summary>
        /// 核销标志
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 多账户明细集合
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据明细集合
        /// </summary>
        public List<RetailBackBillDetailInput> Details { get; set; }
        /// <summary>
        /// 单据自定义项集合
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 单据自定义项集合
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 导入规则集合
        /// </summary>
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// 附件
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public int VipId { get; set; } = -1;

        /// <summary>
        /// 跳过估价
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;
    }
}
