using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBill.Dtos
{
    /// <summary>
    /// Inbound header for a combination sales bill; the Required and StringLength checks run
    /// through System.ComponentModel.DataAnnotations and the three Validator attributes add header,
    /// detail and custom-field checks. CreateMapTo lets AutoMapper build a
    /// CombinationSaleBillEntity from it, so a renamed property stops reaching the entity unless
    /// the entity member is renamed too. The required IDs are nullable so that an omitted value
    /// stays null and fails the Required check; a plain int would default to 0 and pass. The same
    /// holds for Rate: a missing rate fails, but a posted 0 is accepted here.
    /// </summary>
    [CreateMapTo(typeof(CombinationSaleBillEntity))]
    [Validator(typeof(CombinationSaleBillDetailValidator))]
    [Validator(typeof(CombinationSaleBillHeaderValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class CombinationSaleBillInput : BillEntityDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        /// <summary>
        /// 单据流水ID
        /// </summary>
        public long BillNumberId { get; set; }


        /// <summary>
        /// 是否为期初单
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型(bt_SaleBills_E084)
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 出货仓库ID
        /// </summary>
        [Required(ErrorMessage = "出货仓库不能为空！")]
        public int? KOutID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }


        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 出货仓库名称
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 交货方式(bt_Lgt_E000)
        /// </summary>
        public int? DID { get; set; }

        /// <summary>
        /// 交货方式名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 1=修改时删除重审2=修改时不删除重审
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// Plain flag with no attribute; when the client omits it, it arrives as false.
        /// </summary>
        public bool IsHaveAuditing { get; set; }

        /// <summary>
        /// Defaults to 0 when the client does not send it; no range is checked on this type.
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// Draft marker for the header; the detail type carries its own Draft, and nothing on this
        /// type keeps the two in step.
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 经销商ID
        /// </summary>
        public int? BID { get; set; }

        /// <summary>
        /// 经销商简称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 成交单位ID
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 成交单位名称
        /// </summary>
        public string DealBName { get; set; }


        /// <summary>
        /// 账户ID
        /// </summary>
        public int? AID { get; set; }

        /// <summary>
        /// 往来类型ID
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 原始单位总价
        /// </summary>
        public decimal? TotalInMoney { get; set; }

        /// <summary>
        /// 折扣单位总价
        /// </summary>
        public decimal? NTotalInMoney { get; set; }

        /// <summary>
        /// 有效期内已完成总经额
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }

        /// <summary>
        /// 过期已完成总金额
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 已完成原币总金额
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 已完成本位币总金额
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 实际出库原币金额
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// 实际出库本位币金额
        /// </summary>
        public decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 优惠总金额（原币）
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠总金额（本位币）
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 已完成未结算货额
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        /// <summary>
        /// Original-currency counterpart of NChargeOffTotal above, following the N-prefix pairing
        /// used by the other amounts on this type.
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 结算反抛结转ID(fs_bt_AccountsReceivable)
        /// </summary>
        public int? ChargeOffBID { get; set; }

        /// <summary>
        /// 结算反抛结转(bt_Charge_E068)
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>
        /// Nullable here but a plain decimal on the output type, so a null tax rate sent in comes
        /// back as 0 after a save and reload.
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        /// <summary>
        /// 收款单分类
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 课目ID
        /// </summary>
        public int? Atid { get; set; }

        /// <summary>
        /// 生成的单据数目
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 是否多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 账户类型ID
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public int? VipId { get; set; }

        /// <summary>
        /// 会员充值金额
        /// </summary>
        public decimal? VipCzMoney { get; set; }

        /// <summary>
        /// 源单流水号
        /// </summary>
        public long? FromBillNumberID { get; set; }

        /// <summary>
        /// 折扣金额（原币）
        /// </summary>
        public decimal? DiscountMoney { get; set; }

        /// <summary>
        /// 折扣金额（本位币）
        /// </summary>
        public decimal? NDiscountMoney { get; set; }

        /// <summary>
        /// 服务折扣金额（原币）
        /// </summary>
        public decimal? ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 服务折扣金额（本位币）
        /// </summary>
        public decimal? NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 税额（原币）
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 税额（本位币）
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 单据核销金额
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        ///修改人名称
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// (1=原始2=红冲3=清空)
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 清空日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 录入日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }


        /// <summary>
        /// 承运单位
        /// </summary>
        public int? CarrierUnitID { get; set; }

        /// <summary>
        /// 发票是否联动
        /// </summary>
        public int? IsInvoiceRefer { get; set; }

        /// <summary>
        /// 发票金额(原币)
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 发票金额(本位币)
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 初始订单是否已生成销货单
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 预计交货期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 交货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 价格方案数量
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 付款标志
        /// </summary>
        public string PayTag { get; set; }

        /// <summary>
        /// 整单修改前促销计算单据编号
        /// </summary>
        public long BeforePromoteBillnumberId { get; set; }

        /// <summary>
        /// 明细套项单据自定义项
        /// </summary>
        public List<CombinationSaleBillDetailCombineInput> DetailsCombination { get; set; }

        /// <summary>
        /// 明细货品及套项子货品的货物信息
        /// </summary>
        public List<CombinationSaleBillDetailInput> Details { get; set; }

        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义表身
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 过期比例
        /// </summary>
        public int AlertDay { get; set; } = 9999;

        /// <summary>
        /// 指示库存预警检查是否通过 
        /// </summary>
        public bool IsStockAlarmCheckPass = false;

        #region   延期交货所需参数

        /// <summary>
        /// 结算方式(订单自定义字段取值, 0:预付款, 1:货到付款, 2:结算货款)
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 结算状态(订单自定义字段取值, 0:未结算订金, 1:已结算订金, 2:已全面结算)
        /// </summary>
        public int? SettleState { get; set; }
        #endregion
    }
}
