namespace TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos
{
    using global::TelriDor.Web.BillPublicService.MultipleAccount;
    using global::TelriDor.Web.BillPublicService.UserDefine.Dto;
    using Galbenia.AutoMappers;
    using TelriDor.Web.CommonModules.Validation.UserParam;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos.Validation;
    using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
    using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 销售退货单(红字)
    /// </summary>
    [CreateMapTo(typeof(SaleBackBillEntity))]
    [Validator(typeof(SaleBackBillHeaderValidator))]  // webapi validation:表头字段校验第一步。设置了Validator，Js不用设置.rules().
    [Validator(typeof(SaleBackBillDetailValidator))]  // webapi validation:表头字段校验第一步。设置了Validator，Js不用设置.rules().
    [Validator(typeof(BillDefineValidator))]  // webapi validation:表头字段校验第一步。设置了Validator，Js不用设置.rules().
    public class SaleBackBillInput : BillInputDto
    {
        #region 字段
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
        /// 是否期初单
        /// </summary>
        public bool IsIni { get; set; }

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
        /// 入库仓库ID
        /// </summary>
        [Required(ErrorMessage = "入库仓库不能为空！")]
        public int? KInID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 入库仓库
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int? Maker { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 修改已审核单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 是否存在审核
        /// </summary>
        public bool IsHaveAuditing { get; set; }

        /// <summary>
        /// 审核时选择要审核的BillIndex
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 临时单子表示
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int? BID { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 往来单位ID,用于显示名称
        /// </summary>
        public int? DealBID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 账户id
        /// </summary>
        public int? AID { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int? CID { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 期初入库金额
        /// </summary>
        public decimal? TotalInMoney { get; set; }

        /// <summary>
        /// 非期初入库金额
        /// </summary>
        public decimal? NTotalInMoney { get; set; }

        /// <summary>
        /// 期初保管费 主币
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }

        /// <summary>
        /// 期初租金 主币
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 保管费合计(主币)
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 租金合计(主币)
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 货款金额(主币) +金额 单据表体小计求和
        /// </summary>
        public decimal? TotalMoney { get; set; }

        /// <summary>
        /// 运费金额(主币)
        /// </summary>
        public decimal? NTotalMoney { get; set; }

        /// <summary>
        /// 促销金额(主币)
        /// </summary>
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 其他费用金额(主币)
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 核销金额（运费）
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        /// <summary>
        /// 核销金额（货款）
        /// </summary>
        public decimal? ChargeOffTotal { get; set; }

        /// <summary>
        /// 核销客户
        /// </summary>
        public int? ChargeOffBID { get; set; }

        /// <summary>
        /// 核销方式
        /// </summary>
        public int? ChargeOffType { get; set; }

        /// <summary>
        /// 本次应缴税额
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 本次减免税额
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public decimal? Rate { get; set; }

        /// <summary>
        /// 主账簿
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// 银行类型 
        /// </summary>
        public int? Atid { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 物流运单号
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物品号码（索引付款号码）
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 使用多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 多账户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 审核人id
        /// </summary>
        public int? Auditor { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 会员充值金额
        /// </summary>
        public decimal? VipCzMoney { get; set; }

        /// <summary>
        /// 来单标识
        /// </summary>
        public long? FromBillNumberID { get; set; }

        /// <summary>
        /// 来单类型
        /// </summary>
        public int? FromBillType { get; set; }

        /// <summary>
        /// 货款折扣额
        /// </summary>
        public decimal? DiscountMoney { get; set; }

        /// <summary>
        /// 运费折扣额
        /// </summary>
        public decimal? NDiscountMoney { get; set; }

        /// <summary>
        /// 服务折扣额
        /// </summary>
        public decimal? ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 暗折后运费总额
        /// </summary>
        public decimal? NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 货款税额
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 运费税额
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 计价商品
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// 承运商
        /// </summary>
        public int? CarrierUnitID { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 核销人
        /// </summary>
        public int? WriteOff { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public int? Reviser { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int? Poster { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 红字
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public System.DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public System.DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public System.DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账日期
        /// </summary>
        public System.DateTime PostTime { get; set; }

        /// <summary>
        /// 是否开票参照（0, 1已开, 2部分开, 3未开）
        /// </summary>
        public int? IsInvoiceRefer { get; set; }

        /// <summary>
        /// 本次开票金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 已开票金额
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 收货人地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 是否带出物品借出归还
        /// </summary>
        public bool IsLend { get; set; }

        /// <summary>
        /// 锁定单据
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
        public int? Period { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        public decimal? ARTotal { get; set; }

        /// <summary>
        /// 应付金额
        /// </summary>
        public decimal? APTotal { get; set; }

        /// <summary>
        /// 预收余额
        /// </summary>
        public decimal? PreARTotal { get; set; }

        /// <summary>
        /// 预付余额
        /// </summary>
        public decimal? PreAPTotal { get; set; }

        /// <summary>
        /// 预付-价格组数量
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 结算状态（挂账、现结）
        /// </summary>
        public int? SettleState { get; set; }

        /// <summary>
        /// 自动生成单据编号
        /// </summary>
        public bool AutoBillCode { get; set; }

        /// <summary>
        /// 是否跳过审核库存预警检查
        /// </summary>
        public bool IsStockAlarmCheckPass = false;

        /// <summary>
        /// 会员ID
        /// </summary>
        public int? VipId { get; set; } = -1;


        /// <summary>
        /// 导入标识
        /// </summary>
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// 提前提醒天数
        /// </summary>
        public int? AlertDay { get; set; } = 9999;

        /// <summary>
        /// 详细信息
        /// </summary>
        public List<SaleBackBillDetailInput> Details { get; set; }
        #endregion
        #region 是否跳过拿成本价检查
        /// <summary>
        /// 是否跳过拿成本价检查
        /// </summary>
        public bool SkipCostPrice {get;set;} = false;
        #endregion
        /// <summary>
        /// 自定义表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义表体
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件ID列表
        /// </summary>
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// 销售退货单明细
    /// </summary>
    [CreateMapTo(typeof(SaleBackBillDetailEntity))]
    public class SaleBackBillDetailInput
    {
        /// <summary>
        /// No documentation or validation attribute. Being a plain int, it binds to 0 when the
        /// client omits it, so 0 cannot tell "first row" apart from "not sent". CreateMapTo builds
        /// the map from this type to SaleBackBillDetailEntity. By default AutoMapper ignores a
        /// source member with no matching destination member, so renaming this property changes
        /// only what the client must send, unless the entity has a member of the same name.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 团号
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
        /// 序列号数据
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

        /// <summary>
        /// 业务单内码（销售退货单的NumberID）
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 货品内码
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 成本方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 货品编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 货品名称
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
        public int ID { get; set; }

        /// <summary>
        /// 仓库内码
        /// </summary>
        public int KID
        {
            // Non-nullable, unlike the header's KInID. A line sent without a warehouse binds to 0
            // rather than null. A Required attribute here would not catch that either, because a
            // value type always has a value. So any check that a line names a warehouse has to
            // test for 0, not null.
            get;set;
        }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KFullName
        {
            // Display text only. No attribute limits or requires it, so it may arrive null or
            // empty even when KID is set. Code that needs the warehouse should go by KID, not by
            // this name.
            get;
            set;
        }

        /// <summary>
        /// 单位内码
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Required(ErrorMessage = "数量不能为空！")]
        public decimal? Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 非主币单价
        /// </summary>
        public decimal? NPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Total { get; set; }

        /// <summary>
        /// 非主币金额
        /// </summary>
        public decimal? NTotal { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }

        /// <summary>
        /// 非主币折扣单价
        /// </summary>
        public decimal? NDiscountPrice { get; set; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal? DiscountTotal { get; set; }

        /// <summary>
        /// 非主币折扣额
        /// </summary>
        public decimal? NDiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 税额单价
        /// </summary>
        public decimal? TaxPrice { get; set; }

        /// <summary>
        /// 非主币税额单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxTotal { get; set; }

        /// <summary>
        /// 非主币税额
        /// </summary>
        public decimal? NTaxTotal { get; set; }

        /// <summary>
        /// 税金
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 非主币税金
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 主计量单位
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 主计量单位数量
        /// </summary>
        public decimal? MQty { get; set; }

        /// <summary>
        /// 主计量换算率
        /// </summary>
        public decimal? MUnitRate { get; set; }

        /// <summary>
        /// 主计量换算标识
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 主计量单价
        /// </summary>
        public decimal? MPrice { get; set; }

        /// <summary>
        /// 非主币主计量单位单价
        /// </summary>
        public decimal? NMPrice { get; set; }

        /// <summary>
        /// 主计量折扣单价
        /// </summary>
        public decimal? MDiscountPrice { get; set; }

        /// <summary>
        /// 非主币主计量折扣单价
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }

        /// <summary>
        /// 主计量税额单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }

        /// <summary>
        /// 非主币主计量税额单价
        /// </summary>
        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// 辅计量单位
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 辅计量换算率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }

        /// <summary>
        /// 辅计量换算标识
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅计量单位（冗余字段）
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 辅计量单位的数量
        /// </summary>
        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        public int? CargoID { get; set; }

        /// <summary>
        /// 货位编码（冗余）
        /// </summary>
        public string CargofullName { get; set; }

        /// <summary>
        /// 项目分类/项目
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// 参考成本单价
        /// </summary>
        public decimal? ReferCostPrice { get; set; }

        /// <summary>
        /// 货品价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 促销活动标志
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// This is an int, while the header's IsIni is a bool. The two are separate members on
        /// separate types and are not kept in step by anything in this class. An omitted value
        /// binds to 0. The summary comment that follows belongs to CostPriceSource, not to this
        /// property.
        /// </summary>
        public int IsIni { get; set; }
        /// <summary>
        /// 成本价来源
        /// </summary>

        public string CostPriceSource { get; set; }
        /// <summary>
        /// 检索时补充后的条码ID
        /// </summary>

        public int PBUsercodeID { get; set; }

    }
}
