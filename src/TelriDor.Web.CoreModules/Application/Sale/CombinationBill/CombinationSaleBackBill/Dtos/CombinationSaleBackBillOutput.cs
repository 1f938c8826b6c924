/*
 * Read-side shapes for the combination sale-back bill: a header class and a combination-row class,
 * each tagged with CreateMapFrom naming its domain entity and with EntityClass set to LowerCaseKey
 * = true. The header exposes the combination rows and plain detail rows as lists, together with
 * user-defined header and body data typed as entities rather than the DTOs the input class uses.
 * Compared with the input classes in the same namespace, most ids and amounts here are
 * non-nullable value types and the timestamps are strings, so a property that is never assigned
 * reads as 0 or false instead of null. Neither class holds logic; every value is whatever the
 * mapping or the caller assigns.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos
{
    /// <summary>
    /// 销货单
    /// </summary>
    [CreateMapFrom(typeof(CombinationSaleBackBillEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CombinationSaleBackBillOutput
    {
        /// <summary>
        /// Long key of the bill; each combination row carries the same kind of key in its own
        /// BillNumberId.
        /// </summary>
        public long BillNumberId { get; set; }
        public bool IsIni { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// Id and name travel as pairs (SID with SFullName, KInID with KInFullName, EID with
        /// EFullName, DID with DFullName), so both the stored key and its display text reach the
        /// reader in one object.
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int KInID { get; set; }
        public string KInFullName { get; set; }
        /// <summary>
        /// Kept as a string, as on the input class, unlike the audit timestamps further down, which
        /// are DateTime on input.
        /// </summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// Nullable and Required on the input class, but a plain int here, so an unassigned handler
        /// reads as 0.
        /// </summary>
        public int EID { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// Only the maker id is exposed here; the input class also has MakerName, which has no
        /// counterpart on this type.
        /// </summary>
        public int Maker { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        /// <summary>
        /// AFullName and CFullName exist only on this output type; the input class carries just the
        /// AID and CID ids.
        /// </summary>
        public int AID { get; set; }
        public string AFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// Amounts come in pairs where, following the detail rows' own comments, the plain name is
        /// the original-currency figure and the N-prefixed one its local-currency counterpart, with
        /// Rate as the exchange rate between them.
        /// </summary>
        public decimal TotalInMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal PreferenceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// Uses the input's codes: 0 not a prepayment, 1 external-bill deposit, 2 external-bill
        /// settlement, 3 external-bill prepayment.
        /// </summary>
        public int ChargeOffType { get; set; }
        public decimal Tax { get; set; }
        public decimal Discount { get; set; }
        /// <summary>
        /// Required on the input class; here a non-nullable decimal with no check of its own.
        /// </summary>
        public decimal Rate { get; set; }
        public int ARAPACID { get; set; }
        public int Atid { get; set; }
        public decimal TotalQty { get; set; }
        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// Written with its full namespace because this file does not import the multiple-account
        /// namespace; it is the same ATypeDetailEntity list type the input class uses, alongside
        /// the IfMulAccount flag.
        /// </summary>
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }
        public int VipId { get; set; }
        /// <summary>
        /// FromBillType sits beside the source bill number on this header only; the input header
        /// has FromBillNumberID but no FromBillType.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public decimal DiscountMoney { get; set; }
        public decimal NDiscountMoney { get; set; }
        public decimal ServiceDiscountMoney { get; set; }
        public decimal NServiceDiscountMoney { get; set; }
        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        public bool Draft { get; set; }
        public int ModifyAuditBill { get; set; }
        public int CheckIndex { get; set; }
        public string RedReason { get; set; }
        public int WriteOff { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        /// <summary>
        /// Follows the input's rule: 0 marks a normal blue bill and any other value a red one, with
        /// RedReason holding the reason text.
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// WriteOffDate, CreateDate, LastUpdateTime, CheckTime and PostTime are strings here but
        /// DateTime on the input class, so sending a value back means converting between the two
        /// types.
        /// </summary>
        public string WriteOffDate { get; set; }
        public string CreateDate { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public string LastUpdateTime { get; set; }
        public string CheckTime { get; set; }
        public string PostTime { get; set; }
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// Display name beside CarrierUnitID; it has no counterpart on the input class.
        /// </summary>
        public string CarrierunitFullname { get; set; }
        public int IsInvoiceRefer { get; set; }
        /// <summary>
        /// InvoiceMoney and NInvoiceMoney stay nullable, unlike most header totals, so they can be
        /// null where the other amounts read 0.
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        public decimal? NInvoiceMoney { get; set; }
        public int IfAudit { get; set; }
        /// <summary>
        /// Nullable with no default here, while the input class defaults AlertDay to 9999; an
        /// unassigned value therefore reads as null on output.
        /// </summary>
        public int? AlertDay { get; set; }
        public int Period { get; set; }
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// An int despite the input's comment describing it as whether the bill was turned into a
        /// purchase request.
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 导入方式
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 组合单据从表
        /// </summary>
        public List<CombinationSaleBackBillDetailCombinationOutput> DetailsCombination { get; set; }
        /// <summary>
        /// 单据从表
        /// </summary>
        public List<CombinationSaleBackBillDetailOutput> Details { get; set; }

        /// <summary>
        /// 用户自定义表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 用户自定义表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// One combination row of the bill, the read counterpart of
    /// CombinationSaleBackBillDetailCombineInput; it drops the input's BillDate and inOrOut and
    /// adds the MUnit, ItemName and ItemTypeID display fields.
    /// </summary>
    [CreateMapFrom(typeof(CombinationSaleBackBillDetailCombinationEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CombinationSaleBackBillDetailCombinationOutput
    {
        /// <summary>
        /// Grid row index supplied by the front end, as described on the input detail class.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Same long bill key as the header's BillNumberId, repeated on each row.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品核算方法
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 物品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 单据从表Id
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// A string on rows, while the header's RedWord is an int using 0 for a normal bill.
        /// </summary>
        public string RedWord { get; set; }
        /// <summary>
        /// 原单ID
        /// </summary>
        public int OldBillID { get; set; }
        /// <summary>
        /// OldBillNumberID and OldBillType go with OldBillID to identify the original bill a row
        /// refers to.
        /// </summary>
        public long OldBillNumberID { get; set; }
        public int OldBillType { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 手动录入成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 成本价式 成本价格依据类型
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否手动输入商品的成本
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 初始-已完成数量
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        /// <summary>
        /// 初始-已完成数量合计
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始-未完成数量合计
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 已完成-数量
        /// </summary>
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// 已完成-数量合计
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 未完成-数量合计
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// Display name paired with the KID warehouse id.
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 来源单据的单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 从哪张单据过来的单据ID，用于对应单据关闭时的处理
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 从哪张单据过来的单据类型，用于对应单据关闭时的处理
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 换算单位
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// Quantity in the conversion unit UID; MQty, MUnitRate and MUID give the base-unit side of
        /// the same row.
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 原币-不含税单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 本币-不含折后单价
        /// </summary>
        public decimal NPrice { get; set; }
        /// <summary>
        /// 原币-不含税金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 本币-不含税金额
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 折扣比率
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 原币-折后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 本币-折后单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }
        /// <summary>
        /// 原币-折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }
        /// <summary>
        /// 本币折扣额
        /// </summary>
        public decimal NDiscountTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 原币-含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 本币-含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 原币-含价合计
        /// </summary>
        public decimal TaxTotal { get; set; }
        /// <summary>
        /// 本币-含税合新
        /// </summary>
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 原币-税额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 本币-税额
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 主单位Id
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// Display text for MUID that only the output row carries.
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 是否为基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 主单位版算关系
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// Free-text message for the main unit conversion, passed through as stored.
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 原币-基本单价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 本币-基本单价
        /// </summary>
        public decimal NMPrice { get; set; }
        /// <summary>
        /// 原币-基本折后单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// 本币-基本折后单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }
        /// <summary>
        /// 原币-基本含税单价
        /// </summary>
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// 本币-基本含税单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }
        /// <summary>
        /// 从辅单位Jm换算单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 从单位换算关系
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// FloatUnitMsg and FloatUnit are text companions of FloatUID, FloatUnitRate and FloatQty
        /// for the floating unit.
        /// </summary>
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 货位
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// Display name paired with the CargoID location id.
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 关联项目ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// ItemName and ItemTypeID exist only on this output row and describe the ItemID project;
        /// the input row carries just the id.
        /// </summary>
        public string ItemName { get; set; }
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 本次发票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }
        /// <summary>
        /// 本次发票金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 本次发票本位币金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 参考成本
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        /// <summary>
        /// 本条明细行价格来源 
        /// 现价=0||可议价=1||最低价=2||回扣=3||会员价=4||折扣价=5||进货返利=6||销售返利=7||合作返利=8||其他=9||套装价=10
        /// </summary>
        public int PriceStyle { get; set; }
        /// <summary>
        /// 该条明细行价格来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 该条明细行处理的促销单据的编码ID,                          格式如     ,135,246,367
        /// </summary>
        public string PromotionIDs { get; set; }
        /// <summary>
        /// 是否使用了促销单据，若为真不比考虑以现价为依据计算折扣
        /// </summary>
        public bool IfPromotion { get; set; }
        /// <summary>
        /// The same string property appears on the input detail rows, which also carry
        /// FromCombinePID beside it.
        /// </summary>
        public string FromCombineIndex { get; set; }
        /// <summary>
        /// 排序编号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 是否是服务，如果是服务则没有库存成本的一系列对象
        /// </summary>
        public bool IsService { get; set; }
    }
}
