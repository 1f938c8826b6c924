using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos.Validation;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos
{
    /// <summary>
    /// Save payload for a sales exchange bill, mapped onto SaleGoodsExchangeBillEntity and checked
    /// by the header, detail and user-defined-field validators before mapping. Goods coming back
    /// travel in DetailsIn and replacement goods going out in DetailsOut.
    /// </summary>
    [CreateMapTo(typeof(SaleGoodsExchangeBillEntity))]
    [Validator(typeof(SaleGoodsExchangeBillHeaderValidator))]
    [Validator(typeof(SaleGoodsExchangeBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SaleGoodsExchangeBillInput : BillEntityDto
    {
        /// <summary>
        /// Zero when the request does not carry a bill number, since a missing value in the payload
        /// leaves the Int64 default.
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// Carried as a string rather than a DateTime, so the Required check only rejects null or
        /// empty text and does not check the date format.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// Required rejects null and empty strings, but whitespace-only text still passes this
        /// check.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        public string BillCode { get; set; }

        /// <summary>
        /// BillType is a non-nullable enum, so an absent value arrives as the enum's zero member.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// When true, MultAType carries the per-account split of the settlement.
        /// </summary>
        public bool IfMulAccount { get; set; }

        public int? AID { get; set; }
        public string AFullName { get; set; }

        public int? BID { get; set; }
        public string BFullName { get; set; }

        public int? DealBID { get; set; }
        public string DealBName { get; set; }

        public int? EID { get; set; }
        public string EFullName { get; set; }

        /// <summary>
        /// Store that receives the returned goods on the in side of the exchange.
        /// </summary>
        public int? KInID { get; set; }
        public string KInFullName { get; set; }

        /// <summary>
        /// Store that issues the replacement goods on the out side of the exchange.
        /// </summary>
        public int? KOutID { get; set; }
        public string KOutFullName { get; set; }

        public int? DID { get; set; }
        public string DFullName { get; set; }

        public int? SID { get; set; }
        public string SFullName { get; set; }

        public int? CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// Nullable, so a payload without a rate can be told apart from an explicit zero.
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// Maker, Reviser and Poster are non-nullable ints, so a payload without them maps zero ids
        /// to the entity.
        /// </summary>
        public int Maker { get; set; }
        public string MakerName { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }

        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// All time stamps in this input are strings. Parsing them is left to whatever consumes the
        /// mapped entity.
        /// </summary>
        public string CreateDate { get; set; }
        public string LastUpdateTime { get; set; }
        public string CheckTime { get; set; }
        public string Posttime { get; set; }

        /// <summary>
        /// Header totals are nullable. An unsent total maps as null rather than zero, so code
        /// reading the entity must handle null.
        /// </summary>
        public decimal? TotalMoney { get; set; }
        public decimal? TotalExMoney { get; set; }
        /// <summary>
        /// Members prefixed with N hold the base-currency counterpart of the same-named
        /// original-currency amount.
        /// </summary>
        public decimal? NTotalMoney { get; set; }
        public decimal? ServiceDiscountMoney { get; set; }
        public decimal? NServiceDiscountMoney { get; set; }
        public decimal? DiscountMoney { get; set; }
        public decimal? NDiscountMoney { get; set; }
        public decimal? TaxMoney { get; set; }
        public decimal? NTaxMoney { get; set; }
        public decimal? TotalInMoney { get; set; }
        public decimal? NTotalInMoney { get; set; }
        public decimal? IniCompleteTotal { get; set; }
        public decimal? IniNCompleteTotal { get; set; }
        public decimal? CompleteTotal { get; set; }
        public decimal? NCompleteTotal { get; set; }
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public int? ChargeOffBID { get; set; }
        public int? ChargeOffType { get; set; }
        public decimal? ChargeOffTotal { get; set; }
        public decimal? NChargeOffTotal { get; set; }
        public decimal? TotalQty { get; set; }
        public decimal? Discount { get; set; }
        public decimal? Tax { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// Red-word state of the bill. The output comment on RedWord gives 0 normal, 1 reversing
        /// bill, 2 reversed bill.
        /// </summary>
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IsIni { get; set; }
        public bool IfStopMoney { get; set; }
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        public int PrePriceNum { get; set; }
        public int? AlertDay { get; set; }
        public int IsInvoiceRefer { get; set; }

        public decimal? InvoiceMoney { get; set; }
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// Source bill this exchange bill was generated from, null when there is none.
        /// </summary>
        public Int64? FromBillNumberID { get; set; }
        public int? FromBillType { get; set; }
        public bool CostSale { get; set; }
        public bool IsLend { get; set; }
        public bool IsFromPos { get; set; }

        public int? ATID { get; set; }
        public int? ARAPACID { get; set; }
        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int? CarrierUnitID { get; set; }

        public string DeliveryAddress { get; set; }
        public int Reverser { get; set; }
        public string ReverseDate { get; set; }
        public decimal? ARTotal { get; set; }
        public decimal? APTotal { get; set; }
        public decimal? PreARTotal { get; set; }
        public decimal? PreAPTotal { get; set; }
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// Used when IfMulAccount is set. It may be null in a single-account save.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// In and out lines use the same detail type. The InOrOut field on each line also records
        /// its direction.
        /// </summary>
        public List<SaleGoodsExchangeBillDetailInput> DetailsIn { get; set; }
        public List<SaleGoodsExchangeBillDetailInput> DetailsOut { get; set; }


        public int CheckIndex { get; set; }

        /// <summary>
        /// User-defined header fields that BillDefineValidator checks alongside the bill.
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 不发生累计在手量的标记
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// Defaults to -999 so a request that never sets ImportType can be told apart from any
        /// value actually sent.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// List of attached file ids kept as a single string. Its separator format is set by
        /// whatever code fills it.
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// Defaults to false, so cost-price handling runs unless the caller opts out.
        /// </summary>
        public bool SkipCostPrice { get; set; }=false;


    }


    /// <summary>
    /// 销售换货单明细表
    /// </summary>
    [CreateMapTo(typeof(SaleGoodsExchangeBillDetailEntity))]
    public class SaleGoodsExchangeBillDetailInput
    {
        /// <summary>
        /// 获取或设置 行号 
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Line-level copies of the bill number and date. They may be left unset and taken from the
        /// header.
        /// </summary>
        public Int64 BillNumberId { get; set; }


        /// <summary>
        /// String date, as on the header, so the format is not checked here.
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 获取或设置 调拨方向 
        /// </summary> 
        public string InOrOut { get; set; }

        /// <summary>
        /// 获取或设置 商品ID 
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 获取或设置 成本计算方式 
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 获取或设置 商品代码 
        /// </summary>
        public string UserCode { get; set; }



        /// <summary>
        /// FullName, KFullName and CargofullName default to an empty string, so a line without
        /// names maps empty text instead of null.
        /// </summary>
        public string FullName { get; set; } = string.Empty;


        /// <summary>
        /// Nullable, unlike GoodsCostPrice, so an unsent cost price maps as null.
        /// </summary>
        public decimal? CostPrice { get; set; }

        public string Remarks { get; set; }


        /// <summary>
        /// 获取或设置 明细ID 
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 获取或设置 手工录入的成本单价 
        /// </summary>
        public decimal InputCostPrice { get; set; }


        /// <summary>
        /// Defaults to -1, a value a real cost price cannot take. This lets code tell a line with
        /// no goods cost price supplied from one priced at zero.
        /// </summary>
        public decimal GoodsCostPrice { get; set; } = -1;

        /// <summary>
        /// 获取或设置 商品成本排序 
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 获取或设置 商品批号 
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 获取或设置 生产日期 
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 获取或设置 有效期至 
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// Defaults to empty rather than null, so mapping never passes null to the entity for this
        /// field.
        /// </summary>
        public string CostPriceSource { get; set; } = string.Empty;

        /// <summary>
        /// 获取或设置 是否手工录入成本单价标记 
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 获取或设置 核销数量 
        /// </summary>
        public decimal IniCompleteQTY { get; set; }

        /// <summary>
        /// 获取或设置 核销金额 
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 本位币核销金额 
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 完成数量 
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 获取或设置 完成金额 
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 本位币完成金额 
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 仓库ID 
        /// </summary>
        public int? KID { get; set; }

        /// <summary>
        /// Store name shown on the line. It defaults to empty, as FullName does.
        /// </summary>
        public string KFullName { get; set; } = string.Empty;

        /// <summary>
        /// 获取或设置 供应商ID 
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 获取或设置 单位ID 
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 获取或设置 数量 
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 获取或设置 单价 
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 获取或设置 本位币单价 
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 获取或设置 金额 
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 获取或设置 本位币金额 
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 获取或设置 折扣 
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 获取或设置 折扣单价 
        /// </summary>
        public decimal? DiscountPrice { get; set; }

        /// <summary>
        /// 获取或设置 本位币折扣单价 
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 获取或设置 折扣金额 
        /// </summary> 
        public decimal? DiscountTotal { get; set; }

        /// <summary>
        /// 获取或设置 本位币折扣金额 
        /// </summary>
        public decimal? NDiscountTotal { get; set; }

        /// <summary>
        /// 获取或设置 税率 
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 获取或设置 含税单价 
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 获取或设置 本位币含税单价 
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 获取或设置 价税合计 
        /// </summary>
        public decimal? TaxTotal { get; set; }

        /// <summary>
        /// 获取或设置 是否服务项目 
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 获取或设置 本位币价税合计 
        /// </summary>
        public decimal? NTaxTotal { get; set; }

        /// <summary>
        /// 获取或设置 税额 
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币税额 
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 获取或设置 进度单位ID 
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 获取或设置 是否基本单位 
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 获取或设置 进度单位数量 
        /// </summary>
        public decimal? MQty { get; set; }

        /// <summary>
        /// 获取或设置 进度单位换算率 
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 获取或设置 进度单位换算说明 
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 获取或设置 进度单位单价 
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 获取或设置 本位币进度单位单价 
        /// </summary>
        public decimal? NMPrice { get; set; }

        /// <summary>
        /// 获取或设置 进度单位折扣单价 
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 获取或设置 本位币进度单位折扣单价 
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }

        /// <summary>
        /// 获取或设置 进度单位含税单价 
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 获取或设置 本位币进度单位含税单价 
        /// </summary>
        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// 获取或设置 辅单位 
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 获取或设置 辅单位换算率 
        /// </summary>
        public decimal? FloatUnitRate { get; set; }

        /// <summary>
        /// 获取或设置 辅单位换算说明 
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 获取或设置 辅单位 
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 获取或设置 辅单位数量 
        /// </summary>
        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 获取或设置 经营方式 
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// Business-mode name, defaulting to empty, as the other name fields on the line do.
        /// </summary>
        public string CargofullName { get; set; } = string.Empty;

        /// <summary>
        /// 获取或设置 项目id 
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// 获取或设置 发票数量 
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// 获取或设置 发票金额 
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币发票金额 
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 获取或设置 IsGift 
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 获取或设置 进货单价 
        /// </summary>
        public decimal? ReferCostPrice { get; set; }

        /// <summary>
        /// 获取或设置 价格类型 
        /// </summary>
        public string PriceStyle { get; set; }

        /// <summary>
        /// 获取或设置 订单ID 
        /// </summary>
        public int OldBillID { get; set; }

        /// <summary>
        /// 获取或设置 订单单据编号 
        /// </summary>
        public Int64 OldBillNumberID { get; set; }

        /// <summary>
        /// 获取或设置 BillType 
        /// </summary>
        public int OldBillType { get; set; }

        /// <summary>
        /// 获取或设置 部门ID 
        /// </summary>
        public int EID { get; set; }


        /// <summary>
        /// 获取或设置 operator ID 
        /// </summary>
        public string EUserCode { get; set; }

        /// <summary>
        /// 获取或设置 部门 
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 获取或设置 ShowOrder 
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 获取或设置 Draft 
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 获取或设置 IsIni 
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 获取或设置 红蓝标识 
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 获取或设置 价格来源 
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 获取或设置 序列号 
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 获取或设置 备注1 
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 获取或设置 备注2 
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 获取或设置 价格明细ID 
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 获取或设置 价格规则ID 
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 获取或设置 PBUsercodeID 
        /// </summary>
        public int PBUsercodeID { get; set; }

    }
}
