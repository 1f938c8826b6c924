/*
 * Carries a retail bill submitted for saving: RetailBillInput holds the header, and its Details
 * list holds one RetailBillDetailInput per row. The header is marked for mapping to
 * RetailBillEntity and each row to RetailBillDetailEntity. Three Validator attributes on the
 * header, plus the Required and StringLength attributes, check the input. Most fields are
 * nullable, so a value the client leaves out stays null rather than becoming zero. Non-nullable
 * fields fall back to their type defaults unless an initializer sets another, as VipId = -1 and
 * ImportType = -999 do. Both types hold only properties and initializers, with no logic of their
 * own.
 */
using System;
using Galbenia.AutoMappers;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.FrameWorks.Dtos;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using JetBrains.Annotations;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;
using TelriDor.Web.BillPublicService.UserDefine.Dto;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos
{/// <summary>
 /// 零售单Model
 /// </summary>
    [CreateMapTo(typeof(RetailBillEntity))]
    [Validator(typeof(RetailBillHeaderValidator))]
    [Validator(typeof(RetailBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class RetailBillInput : BillEntityDto
    {
        /// <summary>
        /// Nullable and tagged CanBeNull, so code reading it must handle a missing id; each detail
        /// row carries its own separate nullable BillNumberId.
        /// </summary>
        [CanBeNull]
        public long? BillNumberId { get; set; }


        /// <summary>
        /// Kept as a string, so Required only rejects a null, empty or whitespace-only value; no
        /// date format is checked by the attributes here.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// Must be present and at most 200 characters: a 201-character code fails StringLength with
        /// the length-limit message, while exactly 200 passes.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// Non-nullable enum, so an omitted value binds to default(BillType), which is 0.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// Plain int rather than int?, so leaving it out yields 0, unlike the nullable id fields
        /// that follow.
        /// </summary>
        public int IfMulAccount { get; set; }

        public int? AID { get; set; }

        public int? BID { get; set; }

        public string BFullName { get; set; }

        public int? DealBID { get; set; }

        public string DealBName { get; set; }

        public int? EID { get; set; }

        public string EFullName { get; set; }

        public int? KInID { get; set; }

        public int? KOutID { get; set; }

        public string KInFullName { get; set; }

        public string KOutFullName { get; set; }

        public int? DID { get; set; }

        public string DFullName { get; set; }

        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int? CID { get; set; }

        public string CFullName { get; set; }

        public decimal? Rate { get; set; }

        public int? Maker { get; set; }

        public string MakerName { get; set; }


        public int? Reviser { get; set; }

        public int? Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        /// <summary>
        /// CreateDate, LastUpdateTime, CheckTime, Posttime and WriteOffDate are non-nullable
        /// DateTime, so any the client omits arrive as DateTime.MinValue instead of null.
        /// </summary>
        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public int CheckIndex { get; set; }

        public DateTime Posttime { get; set; }

        /// <summary>
        /// Header money totals are nullable decimals, unlike the non-nullable ones in
        /// RetailBill_LoadBillDto. An unsent total is therefore null here, and whoever maps or sums
        /// these must decide how to treat it.
        /// </summary>
        public decimal? TotalMoney { get; set; }

        public decimal? NTotalMoney { get; set; }

        public decimal? DiscountMoney { get; set; }

        public decimal? NDiscountMoney { get; set; }

        public decimal? ServiceDiscountMoney { get; set; }

        public decimal? NServiceDiscountMoney { get; set; }

        public decimal? TaxMoney { get; set; }

        public decimal? NTaxMoney { get; set; }

        public decimal? TotalInMoney { get; set; }

        public decimal? NTotalInMoney { get; set; }


        public decimal? NChange { get; set; }

        public decimal? Change { get; set; }


        public decimal? PreferenceMoney { get; set; }

        public decimal? NPreferenceMoney { get; set; }

        public decimal? Retail { get; set; }

        public decimal? TotalQty { get; set; }

        public decimal? Discount { get; set; }

        public decimal? Tax { get; set; }

        public int? Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }


        public string RedReason { get; set; }

        /// <summary>
        /// A bool that is false unless sent. Each detail row has its own Draft flag, and nothing in
        /// these types keeps the two in step.
        /// </summary>
        public bool Draft { get; set; }

        public int? IfAudit { get; set; }

        public int? RedWord { get; set; }

        public int? PrePriceNum { get; set; }

        public int? IsInvoiceRefer { get; set; }

        public decimal? InvoiceMoney { get; set; }

        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// Non-nullable, so an omitted value is 0; the load DTO's comment reads 1 as coming from a
        /// handheld POS and 0 as the regular client.
        /// </summary>
        public int IsFromPos { get; set; }

        public int? ATID { get; set; }

        public int? ARAPACID { get; set; }

        public int? WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 分摊付款信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// May be null when the client sends no rows; nothing in this type creates the list, so
        /// readers must check before iterating.
        /// </summary>
        public List<RetailBillDetailInput> Details { get; set; }

        /// <summary>
        /// 0:正常处理（如果是会员调价请传入会员ID即可调价）  1：完全跳过（门店识别不出来的加载数据传1即可完全跳过，无论是否选会员）  其他：当前不考虑
        /// </summary>
        public string PayTag { get; set; }

        /// <summary>
        /// 促销前的单据编号
        /// </summary>
        public long BeforePromoteBillnumberId { get; set; }


        /// <summary>
        /// 单据中自定义组、行的入参信息
        /// </summary>
        [CanBeNull]
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 单据中自定义列的入参信息
        /// </summary>
        [CanBeNull]
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 是否忽略虚拟库存，默认false
        /// </summary>
        public bool SkipVirtualStock { get; set; }
        /// <summary>
        /// 零售保存时追加的附件列表
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 打印模块传过来的guid  注意只有直接打开在线打印的情况才会传，正常零售是没有的
        /// </summary>
        public string DzPrintGuid { get; set; }

        /// <summary>
        /// 导入类型  -99：Excel导入；0：正常单据
        /// </summary>
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// 会员ID
        /// </summary>
        public int VipId { get; set; } = -1;
        /// <summary>
        /// 例外成进价
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;
    }


    /// <summary>
    /// 零售单详情Model
    /// </summary>
    [CreateMapTo(typeof(RetailBillDetailEntity))]
    public class RetailBillDetailInput
    {
        /// <summary>
        /// Plain int, so rows that do not send it all share index 0.
        /// </summary>
        public int __RowIndex { get; set; }

        public long? BillNumberId { get; set; }

        /// <summary>
        /// Nullable, and this class carries no validation attributes of its own, so a row can
        /// arrive without it. Any row-level checks rest with the validators attached to
        /// RetailBillInput.
        /// </summary>
        public int? PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int? SID { get; set; }

        public string SFullName { get; set; }

        public int? KID { get; set; }

        public string KFullName { get; set; }

        public int? EID { get; set; }

        public string EFullName { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// 团号
        /// </summary>
        public int? TeamNo { get; set; }

        /// <summary>
        /// Nullable row id; an omitted value stays null rather than 0.
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 行是否800启用 380 
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 行进货成本价  380  800启用才需要传过来，目前是保存用
        /// </summary>
        public decimal? InputCostPrice { get; set; }

        /// <summary>
        /// 对应明细实体 [_800商品成本] 中的 [GoodsCostOrder]
        /// 正常入库的时候，传过来，服务端减虚拟库存的时候需要用
        /// 可以直接传null，服务端会按出库方式获取对应的数据
        /// </summary>
        public int? GoodsCostOrder { get; set; }

        /// <summary>
        /// 行生产批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 行生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 行失效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 保存时要保存的批次成本价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

        public decimal? BackQTY { get; set; }

        public decimal? BackFloatQTY { get; set; }

        public decimal? Costprice { get; set; }

        /// <summary>
        /// Quantities, prices and totals are all nullable decimals. Nothing here derives one from
        /// another, so Total is not recomputed from Qty and Price by this type.
        /// </summary>
        public decimal? Qty { get; set; }

        public decimal? Price { get; set; }

        public decimal? NPrice { get; set; }

        public decimal? Total { get; set; }

        public decimal? NTotal { get; set; }

        public decimal? Discount { get; set; }

        public decimal? DiscountPrice { get; set; }

        public decimal? NDiscountPrice { get; set; }

        public decimal? DiscountTotal { get; set; }

        public decimal? NDiscountTotal { get; set; }

        public decimal? Tax { get; set; }

        public decimal? TaxPrice { get; set; }

        public decimal? NTaxPrice { get; set; }

        public decimal? TaxTotal { get; set; }

        public decimal? NTaxTotal { get; set; }

        public decimal? TaxMoney { get; set; }

        public decimal? NTaxMoney { get; set; }

        public int? UID { get; set; }

        public int? MUID { get; set; }

        /// <summary>
        /// Defaults to false when omitted.
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// This type does no unit conversion, so any link between Qty and MQty through MUnitRate
        /// has to come from the sender or later processing.
        /// </summary>
        public decimal? MQty { get; set; }

        public decimal? MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal? MPrice { get; set; }

        public decimal? NMPrice { get; set; }

        public decimal? MDiscountPrice { get; set; }

        public decimal? NMDiscountPrice { get; set; }

        public decimal? MTaxPrice { get; set; }

        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// The Float-prefixed unit fields are carried as sent; like the M-prefixed set, no
        /// conversion between them and Qty happens here.
        /// </summary>
        public int? FloatUID { get; set; }

        public decimal? FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        public int? CargoID { get; set; }

        public string CargoFullName { get; set; }

        public int? ItemID { get; set; }


        /// <summary>
        /// Invoice quantities and amounts are nullable and independent of Qty and Total in this
        /// type.
        /// </summary>
        public decimal? InvoiceQty { get; set; }

        public decimal? InvoiceFloatQty { get; set; }

        public decimal? InvoiceMoney { get; set; }

        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// Defaults to false, so a row is treated as non-gift unless the client says otherwise.
        /// </summary>
        public bool IsGift { get; set; }

        public int? PosId { get; set; }

        /// <summary>
        /// A single string rather than a list, so several ids would share one value whose format is
        /// set by the code that reads it.
        /// </summary>
        public string PromotionIDs { get; set; }

        public bool IfPromotion { get; set; }

        /// <summary>
        /// An int, while Serial below is a string; an omitted IfSerial reads as 0.
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 引进成本价
        /// </summary>
        public decimal? ReferCostPrice { get; set; }

        public int? PriceStyle { get; set; }

        /// <summary>
        /// Non-nullable, so rows that omit it all tie at 0 and their relative order is left to
        /// whatever sorts them.
        /// </summary>
        public int ShowOrder { get; set; }

        public decimal? ShareFee { get; set; }

        public bool Draft { get; set; }

        public int? IsIni { get; set; }

        public int? RedWord { get; set; }

        /// <summary>
        /// UID,SaleMoney,RetailMoney,IsGift
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 服务单行标记 1：服务类商品行
        /// </summary>
        public bool IsService { get; set; }


        /// <summary>
        /// Free-text remark fields with no length limit declared here, unlike BillCode on the
        /// header.
        /// </summary>
        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        /// <summary>
        /// 保存时需要传的行号标记，用于销售订单选点时的多对一操作
        /// </summary>
        public int PBUsercodeID { get; set; }



    }
}
