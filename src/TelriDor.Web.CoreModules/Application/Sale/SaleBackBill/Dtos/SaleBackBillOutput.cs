namespace TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos
{
    using global::TelriDor.Web.BillPublicService.MultipleAccount;
    using Galbenia.AutoMappers;
    using Galbenia.Web.Ajax;
    using TelriDor;
    using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Bill.SaleModules;
    using System.Collections.Generic;

    /// <summary>
    /// 销售退货单(红字)
    /// </summary>
    [CreateMapFrom(typeof(SaleBackBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleBackBillOutput : SaleModules_IndexBaseModel
    {
        #region 字段
        /// <summary>
        /// 入库仓库
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 入库仓库
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 是否有附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 期初入库金额
        /// </summary>
        public decimal TotalInmoney { get; set; }

        /// <summary>
        /// 非期初入库金额
        /// </summary>
        public decimal NTotalInmoney { get; set; }

        /// <summary>
        /// 保管费合计(主币)
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 租金合计(主币)
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 货款金额(主币)
        /// </summary>
        public decimal Totalmoney { get; set; }

        /// <summary>
        /// 运费金额(主币)
        /// </summary>
        public decimal NTotalmoney { get; set; }

        /// <summary>
        /// 促销金额(主币)
        /// </summary>
        public decimal Preferencemoney { get; set; }

        /// <summary>
        /// 其他费用金额(主币)
        /// </summary>
        public decimal NPreferencemoney { get; set; }

        /// <summary>
        /// 核销金额（运费）
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 核销金额（货款）
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 核销客户
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销方式
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 本次应缴税额
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 本次减免税额
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 主账簿
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 银行类型
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 多账户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 来单标识
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 货款折扣额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 运费折扣额
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 服务折扣额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 暗折后运费总额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 货款税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 运费税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 临时单子表示
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// Declared as int, like ModifyAuditBill on SaleBackBillInput, so the value read back can
        /// be posted again without conversion. EntityClass(LowerCaseKey = true) on this class sets
        /// key casing for its members. Renaming this property therefore changes the key the client
        /// reads, not just the C# name.
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 计价商品
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// 审核时选择要审核的BillIndex
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 预付-价格组数量
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 应付金额
        /// </summary>
        public decimal APTotal { get; set; }

        /// <summary>
        /// 预收余额
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 预付余额
        /// </summary>
        public decimal PreAPTotal { get; set; }

        /// <summary>
        /// 应收应付余额
        /// </summary>
        public decimal ArapBalance { get; set; }

        /// <summary>
        /// 提前提醒天数
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 结算状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        public List<SaleBackBillOutputDetail> Details { get; set; }

        /// <summary>
        /// 锁定单据
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 网格判断（1:销售退货单,2:退货调价单,3:退货结算单,4:红字退货开票）
        /// </summary>
        public int GridType { get; set; }

        #endregion
    }

    /// <summary>
    /// One line of a loaded sales return bill, filled from SaleBackBillOutputDetailEntity through
    /// CreateMapFrom, with lowercase keys set by EntityClass. Its own members repeat the leading
    /// members of SaleBackBillDetailInput with the same names and nullable types, so a line loaded
    /// here can be sent back as input by name. A member added to one of the two classes and not the
    /// other breaks that symmetry. The totals on SaleBackBillOutput are non-nullable decimals, but
    /// these line values stay nullable, so a missing line amount is kept as null rather than turned
    /// into 0. Any display sum over Details has to treat null explicitly. IAgreeOn is implemented
    /// here and nowhere in the input detail.
    /// </summary>
    [CreateMapFrom(typeof(SaleBackBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleBackBillOutputDetail :SaleModules_DetailsBaseDto, IAgreeOn, IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// 商品Java的明细唯一编码
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 原始单据标识
        /// </summary>
        public long? OldBillNumberID { get; set; }

        /// <summary>
        /// 原始单据类型
        /// </summary>
        public int? OldBillType { get; set; }

        /// <summary>
        /// 原始单据内码
        /// </summary>
        public int? OldBillID { get; set; }

        /// <summary>
        /// 录入成本价
        /// </summary>
        public decimal? CostPrice { get; set; }

        /// <summary>
        /// 录入成本价 单价
        /// </summary>
        public decimal? InputCostPrice { get; set; }

        /// <summary>
        /// 是否录入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 货品归结排序
        /// </summary>
        public int? GoodsCostOrder { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 货品归结成本单价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

        /// <summary>
        /// 货品归结成本金额
        /// </summary>
        public decimal? GoodsCostTotal { get; set; }

        /// <summary>
        /// 期初数量
        /// </summary>
        public decimal? IniCompleteQTY { get; set; }

        /// <summary>
        /// 期初金额
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }

        /// <summary>
        /// 非期初金额
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 审批数量
        /// </summary>
        public decimal? CompleteQTY { get; set; }

        /// <summary>
        /// 审批金额
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 未审批金额
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int? SID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 来单NumberID
        /// </summary>
        public long? FromBillNumberID { get; set; }

        /// <summary>
        /// 来单CardID
        /// </summary>
        public int? FromBillID { get; set; }

        /// <summary>
        /// 来单类型
        /// </summary>
        public int? FromBillType { get; set; }

        /// <summary>
        /// 已开票数量
        /// </summary>
        public decimal? InvoiceQty { get; set; }

        /// <summary>
        /// 已开票辅助数量（暂时没有看到有地方用到这个辅助数量，所以这个数量大概是在发票单据中直接将单据的数量赋值给发票辅助数量）
        /// </summary>
        public decimal? InvoiceFloatQty { get; set; }

        /// <summary>
        /// 已开票金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 未开票金额
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 是否开票0未开，1已开（充抵完成时更新为已开）
        /// </summary>
        public int IfInvoice { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int? EID { get; set; }

        /// <summary>
        /// 经手人编码
        /// </summary>
        public string EUserCode { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 价格类型（0：普通价格，1：特殊价格，2：二级价格，3：服务价格，4：特殊固价，5：二级固价，9：服务）
        /// </summary>
        public int PriceStyle { get; set; }

        /// <summary>
        /// 应用促销方案
        /// </summary>
        public string PromotionIDs { get; set; }

        /// <summary>
        /// 临时单子表示
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红字（-1，1）
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///  序列号数据
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 防止序列号出现双引号的意外情况
        /// </summary>
        public string HasSerial { get; set; }
        /// <summary>
        /// 保留字段1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 保留字段2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 占用库存量
        /// </summary>
        public decimal? VirtualstockQty { get; set; }

        /// <summary>
        /// 记账库存量
        /// </summary>
        public decimal? AccountQty { get; set; }
    }
}
