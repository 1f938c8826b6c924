using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos
{
    /// <summary>
    /// Input for saving a combined-product sales return. Required fields are checked through
    /// DataAnnotations, then the line and header validators and the user-defined field validator
    /// run, and the object is mapped onto the return entity. Nullable ints on required fields let a
    /// missing value from the browser arrive as null so Required can reject it, instead of silently
    /// becoming zero.
    /// </summary>
    [CreateMapTo(typeof(CombinationSaleBackBillEntity))]
    [Validator(typeof(Validation.CombinationSaleBackBillDetailValidator))]
    [Validator(typeof(Validation.CombinationSaleBackBillHeaderValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class CombinationSaleBackBillInput : BillEntityDto
    {
        /// <summary>
        /// 匹配单据时做一个警告提示的开关
        /// </summary>
        public bool IsStockAlarmCheckPass = false;
        /// <summary>
        /// 单据编号
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// Identifies the saved document. It stays at zero until the document has been stored.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// Marks an opening-balance document. The same flag exists on each plain line.
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// Document type of this header. It is sent back unchanged in the output.
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// Display name that goes with SID. It is carried for the browser and not checked here.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 入货仓库
        /// </summary>
        [Required(ErrorMessage = "入货仓库不能为空！")]
        public int? KInID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// Display names that go with EID and KInID. Only the ids are required.
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// Display name of the receiving warehouse that goes with KInID.
        /// </summary>
        public string KInFullName { get; set; }
        //制单人
        public int? Maker { get; set; }
        /// <summary>
        /// Display name of the document maker.
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public int? DID { get; set; }
        /// <summary>
        /// Display name that goes with DID. DID has no Required rule, so both may be empty.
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
        /// 金额修改后需要审核
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 是否存在当前单据的正常业务如审核，从安全服务中获取
        /// </summary>
        public bool IsHaveAuditing { get; set; }
        /// <summary>
        /// 审核流程序号
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 为草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// Display name that goes with BID.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 结算单位
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// Display name that goes with DealBID.
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 专用项目
        /// </summary>
        public int? AID { get; set; }
        /// <summary>
        /// Second project-style reference stored next to AID. Neither one is required.
        /// </summary>
        public int? CID { get; set; }
        /// <summary>
        /// 货款总额
        /// </summary>
        public decimal? TotalInMoney { get; set; }
        /// <summary>
        /// Fields with a leading N hold the same amount in local currency, next to the
        /// original-currency field above. With Rate 7 and TotalInMoney 100, NTotalInMoney would be
        /// expected to be 700.
        /// </summary>
        public decimal? NTotalInMoney { get; set; }
        /// <summary>
        /// 初始合计--已完成数量
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始合计--未完成数量
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }
        /// <summary>
        /// 合计--已完成
        /// </summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// 合计--未完成
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// Total with tax in local currency.
        /// </summary>
        public decimal? NTotalMoney { get; set; }
        /// <summary>
        /// 优惠折扣
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// Preferential discount in local currency.
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// 未冲销合计
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }
        /// <summary>
        /// 已冲销金额
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }
        /// <summary>
        /// 订单/出货单/预收款编号的来源单据ID
        /// </summary>
        public int? ChargeOffBID { get; set; }
        /// <summary>
        /// 预收款类型
        ///0-不是预收款
        ///1-外部单据定金,
        ///2-外部单据结算,
        ///3-外部单据预收款,
        /// </summary>
        public int? ChargeOffType { get; set; }
        /// <summary>
        /// 自动计算---根据税率
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 折扣比率
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }
        /// <summary>
        /// Accounting reference ids carried through to the entity as they are.
        /// </summary>
        public int? ARAPACID { get; set; }
        /// <summary>
        /// Carried through to the entity alongside ARAPACID.
        /// </summary>
        public int? Atid { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// 物流单号
        /// </summary>
        public string WayBillcode { get; set; }
        /// <summary>
        /// 物品数量
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 是否使用了多账户
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 收支类型
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        /// Display name that goes with Auditor. Auditor is a non-nullable int, so a missing value
        /// becomes 0.
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 第三方VIP会员ID
        /// </summary>
        public int? VipId { get; set; }
        /// <summary>
        /// 会员充值金额
        /// </summary>
        public decimal? VipCzMoney { get; set; }
        /// <summary>
        /// 来源单据的单据编号
        /// </summary>
        public long? FromBillNumberID { get; set; }
        /// <summary>
        /// 总折扣额
        /// </summary>
        public decimal? DiscountMoney { get; set; }
        /// <summary>
        /// Local-currency totals. They follow the same Rate relation as the other fields with an N
        /// prefix.
        /// </summary>
        public decimal? NDiscountMoney { get; set; }
        /// <summary>
        /// 总服务折扣额
        /// </summary>
        public decimal? ServiceDiscountMoney { get; set; }
        /// <summary>
        /// Local-currency service discount total.
        /// </summary>
        public decimal? NServiceDiscountMoney { get; set; }
        /// <summary>
        /// 总税额
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// Local-currency tax total.
        /// </summary>
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 是否已核销
        /// </summary>
        public int? WriteOff { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }
        /// <summary>
        /// Display name that goes with Reviser.
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public int? Poster { get; set; }
        /// <summary>
        /// Display name that goes with Poster.
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 是否红字单据，正常蓝字为0，红字为其它
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// These DateTime fields are non-nullable. When the browser omits them they bind to
        /// DateTime.MinValue, not null. The output sends them as strings.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// Creation time. If it is missing it binds to DateTime.MinValue.
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// Audit time. If it is missing it binds to DateTime.MinValue.
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// Posting time. If it is missing it binds to DateTime.MinValue.
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 运输方
        /// </summary>
        public int? CarrierUnitID { get; set; }
        /// <summary>
        /// 是否发票参照
        /// </summary>
        public int? IsInvoiceRefer { get; set; }
        /// <summary>
        /// 发票合计
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        /// <summary>
        /// Local-currency invoice total.
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }
        /// <summary>
        /// Audit flag as an int. It is copied straight to the output.
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 提前几天生成应收应付业务
        /// </summary>
        public int AlertDay { get; set; } = 9999;
        /// <summary>
        /// Accounting period number. It defaults to 0 when it is not sent.
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 配送地址
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// 是否已转采购申请单
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 导入方式
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 组合单据从表
        /// </summary>
        public List<CombinationSaleBackBillDetailCombineInput> DetailsCombination { get; set; }
        /// <summary>
        /// 单据从表
        /// </summary>
        public List<CombinationSaleBackBillDetailInput> Details { get; set; }
        /// <summary>
        /// 用户自定义表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 用户自定义表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 销售方式
        /// </summary>
        public int? SettleStyle { get; set; }
        /// <summary>
        /// 货款状态
        /// </summary>
        public int? SettleState { get; set; }
    }

    /// <summary>
    /// One combined-product line as sent from the grid. Most fields are nullable so that an empty
    /// grid cell maps to null, not zero. Mapped onto the combination line entity.
    /// </summary>
    [CreateMapTo(typeof(CombinationSaleBackBillDetailCombinationEntity))]
    public class CombinationSaleBackBillDetailCombineInput
    {
        /// <summary>
        /// Grid row position sent by the browser. It lets messages point back to a visible row.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Document this line belongs to. It is zero for a document that has not been saved yet.
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public int? PID { get; set; }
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
        public int? TeamNo { get; set; }
        /// <summary>
        /// 单据从表Id
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// Red-entry marker of the line. Here it is a string, while the header uses an int.
        /// </summary>
        public string RedWord { get; set; }
        /// <summary>
        /// 原单ID
        /// </summary>
        public int? OldBillID { get; set; }
        /// <summary>
        /// Number and type of the original document. They are nullable here and non-nullable on
        /// plain lines.
        /// </summary>
        public long? OldBillNumberID { get; set; }
        /// <summary>
        /// Type of the original document. It is nullable on combined lines.
        /// </summary>
        public int? OldBillType { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// 手动录入成本单价
        /// </summary>
        public decimal? InputCostPrice { get; set; }
        /// <summary>
        /// 成本价式 成本价格依据类型
        /// </summary>
        public int? GoodsCostOrder { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否手动输入商品的成本
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 初始-已完成数量
        /// </summary>
        public decimal? IniCompleteQTY { get; set; }
        /// <summary>
        /// 初始-已完成数量合计
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始-未完成数量合计
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }
        /// <summary>
        /// 已完成-数量
        /// </summary>
        public decimal? CompleteQTY { get; set; }
        /// <summary>
        /// 已完成-数量合计
        /// </summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// 未完成-数量合计
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int? KID { get; set; }
        /// <summary>
        /// Display name that goes with KID.
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 来源单据的单据号
        /// </summary>
        public long? FromBillNumberID { get; set; }
        /// <summary>
        /// 从哪张单据过来的单据ID，用于对应单据关闭时的处理
        /// </summary>
        public int? FromBillID { get; set; }
        /// <summary>
        /// 从哪张单据过来的单据类型，用于对应单据关闭时的处理
        /// </summary>
        public int? FromBillType { get; set; }
        /// <summary>
        /// 换算单位
        /// </summary>
        public int? UID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 原币-不含税单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 本币-不含折后单价
        /// </summary>
        public decimal? NPrice { get; set; }
        /// <summary>
        /// 原币-不含税金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 本币-不含税金额
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 折扣比率
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 原币-折后单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }
        /// <summary>
        /// 本币-折后单价
        /// </summary>
        public decimal? NDiscountPrice { get; set; }
        /// <summary>
        /// 原币-折扣额
        /// </summary>
        public decimal? DiscountTotal { get; set; }
        /// <summary>
        /// 本币折扣额
        /// </summary>
        public decimal? NDiscountTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 原币-含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }
        /// <summary>
        /// 本币-含税单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }
        /// <summary>
        /// 原币-含价合计
        /// </summary>
        public decimal? TaxTotal { get; set; }
        /// <summary>
        /// 本币-含税合新
        /// </summary>
        public decimal? NTaxTotal { get; set; }
        /// <summary>
        /// 原币-税额
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// 本币-税额
        /// </summary>
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// 主单位Id
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        /// 是否为基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        /// 主单位版算关系
        /// </summary>
        public decimal? MUnitRate { get; set; }
        /// <summary>
        /// Display text of the main unit relation. It is passed through and not used in any
        /// calculation here.
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 原币-基本单价
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 本币-基本单价
        /// </summary>
        public decimal? NMPrice { get; set; }
        /// <summary>
        /// 原币-基本折后单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// 本币-基本折后单价
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }
        /// <summary>
        /// 原币-基本含税单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }
        /// <summary>
        /// 本币-基本含税单价
        /// </summary>
        public decimal? NMTaxPrice { get; set; }
        /// <summary>
        /// 从辅单位Jm换算单位
        /// </summary>
        public int? FloatUID { get; set; }
        /// <summary>
        /// 从单位换算关系
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// Display text and name of the float unit. They are passed through unchanged.
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// Name of the float unit.
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 货位
        /// </summary>
        public int? CargoID { get; set; }
        /// <summary>
        /// Display name that goes with CargoID.
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 关联项目ID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 本次发票数量
        /// </summary>
        public decimal? InvoiceQty { get; set; }
        /// <summary>
        /// 本次发票金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 本次发票本位币金额
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 参考成本
        /// </summary>
        public decimal? ReferCostPrice { get; set; }
        /// <summary>
        /// 本条明细行价格来源 
        /// 现价=0||可议价=1||最低价=2||回扣=3||会员价=4||折扣价=5||进货返利=6||销售返利=7||合作返利=8||其他=9||套装价=10
        /// </summary>
        public int? PriceStyle { get; set; }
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
        /// Key that links this combined line to the plain lines split from it. Plain lines carry
        /// the same value in FromCombineIndex. Changing it on one side only breaks that link.
        /// </summary>
        public string FromCombineIndex { get; set; }
        /// <summary>
        /// 排序编号
        /// </summary>
        public int? ShowOrder { get; set; }
        /// <summary>
        /// 是否是服务，如果是服务则没有库存成本的一系列对象
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 出入方向在数据库中的值
        /// </summary>
        public int inOrOut { get; set; }
    }

    /// <summary>
    /// One plain line. Plain lines are the component items of a return, tied to their combined line
    /// through FromCombinePID and FromCombineIndex. Many ids here are non-nullable, so cells that
    /// are not sent bind to 0 rather than null.
    /// </summary>
    [CreateMapTo(typeof(CombinationSaleBackBillDetailEntity))]
    public class CombinationSaleBackBillDetailInput
    {
        /// <summary>
        /// 在网格中显示的行号===前台传入
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public int? PID { get; set; }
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
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }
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
        /// 原单ID
        /// </summary>
        public int OldBillID { get; set; }
        /// <summary>
        /// Number and type of the original document. They are non-nullable, so a line with no
        /// source document carries 0.
        /// </summary>
        public long OldBillNumberID { get; set; }
        /// <summary>
        /// Type of the original document. It is 0 when the line has no source.
        /// </summary>
        public int OldBillType { get; set; }
        /// <summary>
        /// Red-entry marker of the line as a string.
        /// </summary>
        public string RedWord { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// 手动录入成本单价
        /// </summary>
        public decimal? InputCostPrice { get; set; }
        /// <summary>
        /// 成本价式 成本价格依据类型
        /// </summary>
        public int GoodsCostOrder { get; set; }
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
        /// 成本金额
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否手动输入商品的成本
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 初始-已完成数量
        /// </summary>
        public decimal? IniCompleteQTY { get; set; }
        /// <summary>
        /// 初始-已完成数量合计
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始-未完成数量合计
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }
        /// <summary>
        /// 已完成-数量
        /// </summary>
        public decimal? CompleteQTY { get; set; }
        /// <summary>
        /// 已完成-数量合计
        /// </summary>
        public decimal? CompleteTotal { get; set; }
        /// <summary>
        /// 未完成-数量合计
        /// </summary>
        public decimal? NCompleteTotal { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int? KID { get; set; }
        /// <summary>
        /// Display name that goes with KID.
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
        public int? UID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 原币-不含税单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 本币-不含折后单价
        /// </summary>
        public decimal? NPrice { get; set; }
        /// <summary>
        /// 原币-不含税金额
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 本币-不含税金额
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 折扣比率
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 原币-折后单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }
        /// <summary>
        /// 本币-折后单价
        /// </summary>
        public decimal? NDiscountPrice { get; set; }
        /// <summary>
        /// 原币-折扣额
        /// </summary>
        public decimal? DiscountTotal { get; set; }
        /// <summary>
        /// 本币折扣额
        /// </summary>
        public decimal? NDiscountTotal { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 原币-含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }
        /// <summary>
        /// 本币-含税单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }
        /// <summary>
        /// 原币-含价合计
        /// </summary>
        public decimal? TaxTotal { get; set; }
        /// <summary>
        /// 本币-含税合新
        /// </summary>
        public decimal? NTaxTotal { get; set; }
        /// <summary>
        /// 原币-税额
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// 本币-税额
        /// </summary>
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// 主单位Id
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        /// 是否为基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        /// 主单位版算关系
        /// </summary>
        public decimal? MUnitRate { get; set; }
        /// <summary>
        /// Display text of the main unit relation.
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 原币-基本单价
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 本币-基本单价
        /// </summary>
        public decimal? NMPrice { get; set; }
        /// <summary>
        /// 原币-基本折后单价
        /// </summary>
        public decimal? MDiscountPrice { get; set; }
        /// <summary>
        /// 本币-基本折后单价
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }
        /// <summary>
        /// 原币-基本含税单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }
        /// <summary>
        /// 本币-基本含税单价
        /// </summary>
        public decimal? NMTaxPrice { get; set; }
        /// <summary>
        /// 从辅单位Jm换算单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 从单位换算关系
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// Display text and name of the float unit.
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// Name of the float unit.
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 货位
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// Display name that goes with CargoID. CargoID is non-nullable, so "no location" arrives
        /// as 0.
        /// </summary>
        public string CargoFullName { get; set; }
        /// <summary>
        /// 关联项目ID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 本次发票数量
        /// </summary>
        public decimal? InvoiceQty { get; set; }
        /// <summary>
        /// 本次发票金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        /// <summary>
        /// 本次发票本位币金额
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 参考成本
        /// </summary>
        public decimal? ReferCostPrice { get; set; }
        /// <summary>
        /// 本条明细行价格来源 
        /// 现价=0||可议价=1||最低价=2||回扣=3||会员价=4||折扣价=5||进货返利=6||销售返利=7||合作返利=8||其他=9||套装价=10
        /// </summary>
        public int PriceStyle { get; set; }
        /// <summary>
        /// 该条明细行处理的促销单据的编码ID,                          格式如     ,135,246,367
        /// </summary>
        public string PromotionIDs { get; set; }
        /// <summary>
        /// 是否使用了促销单据，若为真不比考虑以现价为依据计算折扣
        /// </summary>
        public bool IfPromotion { get; set; }
        /// <summary>
        /// Product id and grid key of the combined line this component came from. FromCombineIndex
        /// has to match that combined line's FromCombineIndex.
        /// </summary>
        public int? FromCombinePID { get; set; }
        /// <summary>
        /// Grid key that pairs this line with its combined line.
        /// </summary>
        public string FromCombineIndex { get; set; }
        /// <summary>
        /// 排序编号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// Line-level copy of the header's draft flag.
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 该条明细行价格来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 出入方向在数据库中的值
        /// </summary>
        public int inOrOut { get; set; }
    }

}
