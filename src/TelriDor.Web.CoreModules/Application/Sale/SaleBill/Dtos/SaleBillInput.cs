using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Mapping;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BillPublicModel = TelriDor.Web.BillPublicService.MultipleAccount;
using DataAnnotaions = TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos
{
    /// <summary>
    /// 销售单输入dto
    /// </summary>
    [DataAnnotaions.Validator(typeof(SaleBillHeaderValidator))]
    [DataAnnotaions.Validator(typeof(SaleBillDetailValidator))]
    [DataAnnotaions.Validator(typeof(BillDefineValidator))]
    [CreateMapTo(typeof(SaleBillEntity))]
    public class SaleBillInput : BillEntityDto
    {
        #region 单据属性

        /// <summary>
        /// Data Annotations treat a null, empty or whitespace-only string as missing, so a blank
        /// bill code fails here before the 200-character length check is applied.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }

        /// <summary>
        /// Required on a nullable int only rejects null, so 0 or a negative value still passes this
        /// check; any range rule has to come from the validators attached to the class.
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }

        public long? BillNumberId { get; set; }

        public bool IsIni { get; set; }

        public BillType BillType { get; set; }

        /// <summary>
        /// As with EID, only a missing value is rejected here; the attribute does not check that
        /// the number refers to an existing record.
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }

        public string SFullName { get; set; }

        /// <summary>
        /// Only a missing outgoing warehouse is rejected; a line's own KID is not required by any
        /// attribute in this file.
        /// </summary>
        [Required(ErrorMessage = "出货仓库不能为空！")]
        public int? KOutID { get; set; }

        /// <summary>
        /// The date is a string, so Required only guarantees it is non-blank; it is not parsed or
        /// format-checked at this level.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }

        public string EFullName { get; set; }
        /// <summary>
        /// Display names travel alongside their IDs for the client; no attribute here ties them to
        /// the IDs.
        /// </summary>
        public string KOutFullName { get; set; }

        public int? Maker { get; set; }

        public string MakerName { get; set; }

        public int? DID { get; set; }

        public string DFullName { get; set; }

        public string Comment { get; set; }

        public string Explain { get; set; }

        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// Defaults to false, like the other skip flags below; a client has to set these explicitly
        /// to bypass a save, audit, stock or cost step.
        /// </summary>
        public bool IfSkipSave { get; set; } = false;
        public bool IsAllModify { get; set; }

        public int CheckIndex { get; set; }
        public bool Draft { get; set; }

        public int? BID { get; set; }
        public string BFullName { get; set; }

        public int? DealBID { get; set; }
        public string DealBName { get; set; }

        public int? AID { get; set; }

        public int? CID { get; set; }

        public string CFullName { get; set; }

        public decimal? TotalInMoney { get; set; }
        /// <summary>
        /// Each plain amount has an N-prefixed counterpart in the account-set currency, as the
        /// summaries on DiscountMoney and TaxMoney state. Both members of a pair should be set
        /// together.
        /// </summary>
        public decimal? NTotalInMoney { get; set; }
        public decimal? IniCompleteTotal { get; set; }
        public decimal? IniNCompleteTotal { get; set; }
        public decimal? CompleteTotal { get; set; }
        public decimal? NCompleteTotal { get; set; }
        public decimal? TotalMoney { get; set; }
        public decimal? NTotalMoney { get; set; }
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// ChargeOffBID and ChargeOffType below identify the linked charge-off bill; ChargeOffTotal
        /// and this N-prefixed member hold its totals in the two currencies.
        /// </summary>
        public decimal? NChargeOffTotal { get; set; }

        public decimal? ChargeOffTotal { get; set; }
        public int? ChargeOffBID { get; set; }
        public int? ChargeOffType { get; set; }

        public decimal? Tax { get; set; }

        public decimal? Discount { get; set; }

        /// <summary>
        /// The rate is required but may still be zero or negative as far as this attribute goes.
        /// The N-prefixed amounts below are the account-set currency counterparts of the plain
        /// amounts, so the rate links each pair.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空，请确认后重试！")]
        public Decimal? Rate { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public int? ARAPACID { get; set; }

        /// <summary>
        /// This field is spelled Atid here but ATID on the load DTO; name-based mapping that is
        /// case-sensitive will not match the two.
        /// </summary>
        public int? Atid { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public Decimal? TotalQty { get; set; }

        /// <summary>
        /// 运单条码
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物品
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 使用多账套收付
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 多账套收付明细
        /// </summary>
        public List<BillPublicModel.ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 审核人代码
        /// </summary>
        public int? Auditor { get; set; }

        /// <summary>
        /// 审核人全称
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 会员充值金额
        /// </summary>
        public decimal? VipCzMoney { get; set; }

        /// <summary>
        /// 引用自单据号码
        /// </summary>
        public long? FromBillNumberID { get; set; }

        /// <summary>
        /// Paired with FromBillNumberID; the two together identify the bill this one was created
        /// from.
        /// </summary>
        public int? FromBillType { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal? DiscountMoney { get; set; }

        /// <summary>
        /// 折扣金额（账套币种）
        /// </summary>
        public decimal? NDiscountMoney { get; set; }


        /// <summary>
        /// 服务折扣金额(本币)
        /// </summary>
        public decimal? ServiceDiscountMoney { get; set; }


        /// <summary>
        /// 服务折扣金额
        /// </summary>
        public decimal? NServiceDiscountMoney { get; set; }


        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney { get; set; }

        /// <summary>
        /// 税额（账套币种）
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 是否计成本
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// 承运单位
        /// </summary>
        public int? CarrierUnitID { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 核销判断依据
        /// </summary>
        public int? WriteOff { get; set; }

        public int? Reviser { get; set; }

        public string ReviserName { get; set; }


        public int? Poster { get; set; }

        public string PosterName { get; set; }

        /// <summary>
        /// 红蓝单类型
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// Non-nullable DateTime members default to DateTime.MinValue when the request omits them,
        /// so an omitted date cannot be told apart from that value.
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 是否开票参考
        /// </summary>
        public int? IsInvoiceRefer { get; set; }

        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 开票金额（账套币种）
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 配送地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 是否借用
        /// </summary>
        public bool IsLend { get; set; }

        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 期数
        /// </summary>
        public int? Period { get; set; }

        /// <summary>
        /// 总计应收金额
        /// </summary>
        public decimal? ARTotal { get; set; }
        /// <summary>
        /// 总计应付金额
        /// </summary>
        public decimal? APTotal { get; set; }

        /// <summary>
        /// 预收总额
        /// </summary>
        public decimal? PreARTotal { get; set; }

        /// <summary>
        /// 预付总额
        /// </summary>
        public decimal? PreAPTotal { get; set; }

        /// <summary>
        /// 价格保护锁定号码
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 支付状态
        /// </summary>
        public string PayTag { get; set; }

        #endregion

        #region 子表实体及其他来自界面的扩展字段

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<SaleInputDetail> Details { get; set; }

        /// <summary>
        /// 单据自定义项表头
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }

        /// <summary>
        /// 单据自定义表备注表
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 表头自定义项收费信息
        /// </summary>
        public List<UserDefineFeeAccountDto> UserDefineFeeAccount { get; set; }

        /// <summary>
        /// 不进行零负结存检测
        /// </summary>
        public bool SkipVirtualStock { get; set; }


        /// <summary>
        /// 仓库结算形式
        /// </summary>
        public int? SettleStyle { get; set; }

        /// <summary>
        /// 是否临时结算
        /// </summary>
        public int? SettleState { get; set; }


        /// <summary>
        /// 押金(sttype=12,num9lock=1,num9=0,num10=0的项目)
        /// </summary>
        public decimal? ndeposit { get; set; }

        /// <summary>
        ///文件附件ID
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 打印组GUID
        /// </summary>
        public string DzPrintGuid { get; set; }

        /// <summary>
        /// 表头收支金额方式
        /// </summary>
        public FeePayType FeePayType { get; set; }

        /// <summary>
        /// Header fee totals are nullable on input, so null means the client sent no fee figures.
        /// </summary>
        public decimal? TotalFee { get; set; }
        public decimal? NTotalFee { get; set; }
        public decimal? FeeTotalInMoney { get; set; }
        public decimal? NFeeTotalInMoney { get; set; }
        /// <summary>
        /// When set, BillCode is still required by the attribute above, so the client must send
        /// some non-blank value.
        /// </summary>
        public bool AutoBillCode { get; set; }

        /// <summary>
        /// 库存预警检测是否通过
        /// 0：未通过，1：已通过
        /// </summary>
        public bool IsStockAlarmCheckPass { get; set; } = false;

        /// <summary>
        /// 会员ID
        /// </summary>
        public int? VipId { get; set; } = -1;

        /// <summary>
        /// -999 is the default when the client sends no value, so code reading this field must
        /// treat -999 as "not set" rather than as a real import type. The load DTO uses the same
        /// default, so a value that was never set survives a save and reload unchanged.
        /// </summary>
        public int? ImportType { get; set; } = -999;

        /// <summary>
        /// 临期检查天数
        /// </summary>
        public int? AlertDay { get; set; } = 9999;

        /// <summary>
        /// 是否跳过计算成本,不计算成本
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;


        /// <summary>
        /// 是否跳过审核
        /// </summary>
        public bool IfSkipAudit { get; set; } = false;
        #endregion

        /// <summary>
        /// 半费用独立单据类型表头表体
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; } = new List<FeeAccountEntity>();
        /// <summary>
        /// Same rule as FeeAccount: empty by default, never null unless the client sends null.
        /// </summary>
        public List<FeeDetailEntity> FeeDetails { get; set; } = new List<FeeDetailEntity>();
    }

    /// <summary>
    /// 表体输入实体
    /// </summary>
    [CreateMapTo(typeof(SaleBillDetailEntity))]
    public class SaleInputDetail : GridRowDataEntity
    {
        /// <summary>
        /// This is the row's position in the client grid, carried with the line so that validation
        /// messages can point back to that row. It is not part of the saved detail data.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public long? BillNumberId { get; set; }

        /// <summary>
        /// 
        /// 编号
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// 仓库代码
        /// </summary>
        public int? KID { get; set; }

        /// <summary>
        /// 仓库全称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 货位
        /// </summary>
        public int? CargoID { get; set; }

        /// <summary>
        /// 货物代码
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 期初单成本方式
        /// 0:以单结转,-1:以月结转,1:先进先出,2:后进先出
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 货物编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 货物名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 商品或服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 开票数量按单位
        /// </summary>
        public decimal? InvoiceQty { get; set; }
        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        /// <summary>
        /// 开票金额(账套币种)
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 主辅单位
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 明细字段流水号
        /// </summary>
        public int? ItemId { get; set; }

        /// <summary>
        /// 商品批次
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 商品批次序号
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 业务说明
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 如期初单，指令编号，方便做历史期初单批次成本
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 如期初单，指令编号，方便做历史期初单批次成本
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 商品成本价
        /// 销售除外,其它都重新计算成本,但是会和前台的值比较,如果前台成本和后台成本不一样，则报错；
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }

        /// <summary>
        /// 已处理数量
        /// </summary>
        public decimal? IniCompleteQTY { get; set; }

        /// <summary>
        /// 已处理总计
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }

        /// <summary>
        /// NC已处理总计
        /// </summary>
        public decimal? IniNCompleteTotal { get; set; }

        /// <summary>
        /// 已入已出数量,做借用的时候自动更新
        /// </summary>
        public decimal? CompleteQTY { get; set; }

        /// <summary>
        /// 已入已出
        /// </summary>
        public decimal? CompleteTotal { get; set; }

        /// <summary>
        /// 已入已出NC
        /// </summary>
        public decimal? NCompleteTotal { get; set; }

        /// <summary>
        /// 商品成本金额
        /// </summary>
        public decimal? GoodsCostTotal { get; set; }

        /// <summary>
        /// 计算单价来源类型
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        ///仓库明细,通过帐面库容输入的序号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否有序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public int? SerialLength { get; set; }

        /// <summary>
        /// 引用自订单编号(1,2)
        /// </summary>
        public int? OrderBillID { get; set; }
        /// <summary>
        /// 引用自订单单据号编号(1,2)
        /// </summary>
        public long? OrderBillNumberID { get; set; }

        /// <summary>
        /// 引用自订单类型编号(1,2)
        /// </summary>
        public int? OrderBillType { get; set; }

        /// <summary>
        /// 流向组号
        /// </summary>
        public string TeamNo { get; set; }

        /// <summary>
        /// 分录号
        /// </summary>
        public string EntryCode { get; set; }

        /// <summary>
        /// 参与促销编码
        /// </summary>
        public string PromotionIDs { get; set; }

        /// <summary>
        /// 参与促销
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// 指定参考成本
        /// </summary>
        public decimal? ReferCostPrice { get; set; }

        /// <summary>
        /// 引用自单据号名称
        /// </summary>
        public long? LendBillNumberId { get; set; }

        /// <summary>
        /// 引用自单据编号程序ID
        /// </summary>
        public int? LendBillId { get; set; }

        /// <summary>
        /// 出厂日期
        /// </summary>
        public string OutFacotryDate { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int? EID { get; set; }
        public string EUserCode { get; set; }

        public string EFullName { get; set; }
        public string CargoFullName { get; set; }

        /// <summary>
        /// Nullable on input and an int on the loaded line, so a missing value reloads as 0.
        /// </summary>
        public int? RedWord { get; set; }

        /// <summary>
        /// 引用自单据号码ID
        /// </summary>
        public long? FromBillNumberID { get; set; }

        /// <summary>
        /// 引用自单据ID
        /// </summary>
        public int? FromBillID { get; set; }

        /// <summary>
        /// 引用自单据类型
        /// </summary>
        public int? FromBillType { get; set; }

        /// <summary>
        /// 退货数量总计
        /// </summary>
        public decimal? BackQty { get; set; }

        /// <summary>
        /// 已到货数量
        /// </summary>
        public decimal? ReachQty { get; set; }

        /// <summary>
        /// 参考总数量
        /// </summary>
        public decimal? ReferQty { get; set; }

        /// <summary>
        /// 明细备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 明细备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 定价规则编号
        /// </summary>
        public int? PriceRuleID { get; set; }

        /// <summary>
        /// TotalFee and NTotalFee are plain decimals on each line but nullable on the header, so
        /// the header can be unset while every line reports 0.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
        public decimal ShareFee { get; set; }
        public decimal NShareFee { get; set; }
        /// <summary>
        /// The shared-fee members are non-nullable decimals, so a line with no fee share arrives as
        /// 0 rather than null.
        /// </summary>
        public decimal SumSharedPrice { get; set; }
        public decimal SumSharedTotal { get; set; }
        public decimal NSumSharedPrice { get; set; }
        public decimal NSumSharedTotal { get; set; }
        public int PBUsercodeID { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// 草稿单标志
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否跳过低于进价控制
        /// </summary>
        public bool IsSkipUnderCostPrice { get; set; }


    }

    /// <summary>
    /// The mapping is declared from the loaded output entity into this DTO. Most numeric members
    /// here are non-nullable, whereas the matching members on SaleBillInput are nullable, so values
    /// that arrive null on input come back as 0 after a reload.
    /// </summary>
    [CreateMapFrom(true, typeof(SaleBill_LoadBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleBill_LoadBillDto: SaleModules_IndexBaseModel
    {

        #region 表头
        /// <summary>
        /// 表格类型
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 记账人代码
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 总金额（账套币种）
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 折扣金额（账套币种）
        /// </summary>
        public decimal NDiscountMoney { get; set; }
        /// <summary>
        /// 服务折扣金额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }
        /// <summary>
        /// 服务折扣金额（账套币种）
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 税额（账套币种）
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 总金额（账套币种）
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 已处理总计
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// NC已处理总计
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 已处理总计
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// NC已处理总计
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 已核销总计
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// NC已核销总计
        /// </summary>
        public decimal NPreferenceMoney { get; set; }


        /// <summary>
        /// 核销关联单据
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 核销关联单据类型
        /// </summary>
        public int ChargeOffType { get; set; }


        /// <summary>
        /// 已核销总计
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// NC已核销总计
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 数量总计
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 期数
        /// </summary>
        public int Period { get; set; }

       

        

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿单标志
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否含有附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 是否已审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 红蓝单类型
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否年初结余单
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否期初单
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 允许赊账
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 仓库结算形式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 是否临时结算
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 价格保护锁定号码
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 禁止录入保质期提示天数
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 是否开票参考
        /// </summary>
        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// NC开票金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 引用自单据号码
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 引用自单据类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 是否借用
        /// </summary>
        public bool IsLend { get; set; }
        /// <summary>
        /// A load-only flag; SaleBillInput has no matching member, so it is not carried back on
        /// save.
        /// </summary>
        public bool IsFromPos { get; set; }

        /// <summary>
        /// 科目代码
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 运单条码
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物品
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 承运单位
        /// </summary>
        public int CarrierUnitID { get; set; }


        /// <summary>
        /// 承运单位全称
        /// </summary>
        public string CarrierunitFullname { get; set; }

        
        /// <summary>
        /// 配送地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 核销判断依据
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 修改审核单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 审核指令
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 往来单位全称
        /// </summary>
        public string DealbName { get; set; }
        /// <summary>
        /// Display name for KOutID; nothing on the input side requires it to match the ID.
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 经手人全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 核销科目全称
        /// </summary>
        public string ArapacidName { get; set; }
        /// <summary>
        /// 记账人全称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 审核人全称
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 总计应收金额
        /// </summary>
        public decimal ARTotal { get; set; }
        /// <summary>
        /// 总计应付金额
        /// </summary>
        public decimal APTotal { get; set; }

        /// <summary>
        /// 预收总额
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 预付总额
        /// </summary>
        public decimal PreAPTotal { get; set; }

        /// <summary>
        /// 往来单位余额
        /// </summary>
        public decimal ArapBalance { get; set; }

        /// <summary>
        /// 销售按成本出库
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// 多账套收付明细
        /// </summary>
        public List<BillPublicModel.ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 引用自单据号码
        /// </summary>
        public long BeforePromoteBillnumberId { get; set; }

        /// <summary>
        /// This member is marked for property-map scanning, so its own members take part in the
        /// mapping rather than being passed over as one opaque value.
        /// </summary>
        [ScanPropertyMap]
        public ModifyAuditBillIndexStateDto BillIndexState { get; set; }
        #endregion

        #region 附加对象

        /// <summary>
        /// 表体记录
        /// </summary>
        public List<SaleBill_LoadBillDto_Detail> Details { get; set; }

        /// <summary>
        /// 定单自定义项表头数据
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 定单自定义项表备注
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 表体自定义项收费信息
        /// </summary>
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }
        #endregion
        /// <summary>
        /// 来源编号
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 应收应付总额总和
        /// </summary>
        public decimal BARTotal { get; set; }
        /// <summary>
        /// 应收应付总额总和
        /// </summary>
        public decimal BAPTotal { get; set; }
        /// <summary>
        /// 预收预付总额
        /// </summary>
        public decimal BPreARTotal { get; set; }
        /// <summary>
        /// 预收预付总额
        /// </summary>
        public decimal BPreAPtotal { get; set; }

        /// <summary>
        /// 表头收支金额方式
        /// </summary>
        public FeePayType FeePayType { get; set; }
        /// <summary>
        /// Nullable fee totals on the loaded header: null means no value came back, which differs
        /// from a stored 0.
        /// </summary>
        public decimal? TotalFee { get; set; }
        public decimal? NTotalFee { get; set; }
        public decimal? FeeTotalInMoney { get; set; }
        public decimal? NFeeTotalInMoney { get; set; }
        /// <summary>
        /// ShareFee is nullable on the loaded header but non-nullable on each loaded line.
        /// </summary>
        public decimal? ShareFee { get; set; }
        /// <summary>
        /// 分摊后总运费（账套币种）
        /// </summary>
        public decimal? NShareFee { get; set; }


        /// <summary>
        /// 半费用独立单据类型表头表体
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }
        /// <summary>
        /// Null until mapped, as with FeeAccount above.
        /// </summary>
        public List<FeeDetailEntity> FeeDetails { get; set; }




    }

    /// <summary>
    /// Detail rows are mapped from the output detail entity. Numeric members are non-nullable here,
    /// so values that are null on SaleInputDetail reload as 0.
    /// </summary>
    [CreateMapFrom(true, typeof(SaleBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleBill_LoadBillDto_Detail : SaleModules_DetailsBaseDto, IBillSerialEntityAgreeOn
    {
        #region 表头
        /// <summary>
        /// 流向组号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 订单单据号码ID
        /// </summary>
        public long OrderBillNumberID { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public int OrderBillID { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 是否指定成本
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 商品批次序号
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 浮动退货数量
        /// </summary>
        public decimal BackFloatQty { get; set; }


        /// <summary>
        /// 商品批次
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
        /// 已处理数量
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        /// <summary>
        /// 已处理总计
        /// </summary>
        public decimal IniCompleteTotal { get; set; }


        /// <summary>
        /// 已处理总计
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }



        /// <summary>
        /// 已入已出数量
        /// </summary>
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// 已入已出
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已入已出NC
        /// </summary>
        public decimal NCompleteTotal { get; set; }


        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 是否指定商品成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }


        /// <summary>
        /// 引用自单据号码
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 引用自单据编号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 引用自单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 引用自单据号称
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 分摊后的费用金额
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 开票数量按单位
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// NC开票金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 是否赠品存入货物代码
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 入库流向量
        /// </summary>
        public decimal InFlowQty { get; set; }

        /// <summary>
        /// 实际入库量
        /// </summary>
        public decimal InFactQty { get; set; }

        /// <summary>
        /// 草稿单标志
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红蓝单类型
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 引用自采购申请单单据号码
        /// </summary>
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// 引用自采购申请单编号
        /// </summary>
        public int AskBillID { get; set; }

        /// <summary>
        ///  借用引用自单据号码
        /// </summary>
        public long LendBillNumberID { get; set; }

        /// <summary>
        /// 借用引用自单据编号
        /// </summary>
        public int LendBillID { get; set; }


        /// <summary>
        ///仓库明细,通过帐面库容输入的序号 
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 有无序列号管理
        /// </summary>
        public string HasSerial { get; set; }

        /// <summary>
        /// 计算单价方式
        /// </summary>
        public string PriceStyle { get; set; }
        /// <summary>
        /// 经手人代码
        /// </summary>
        public int EID { get; set; }
        public string EUserCode { get; set; }

        public string EFullName { get; set; }

        #endregion

        /// <summary>
        /// Marked for property-map scanning, as on the header's BillIndexState, so the per-line
        /// state object is mapped member by member.
        /// </summary>
        [ScanPropertyMap]
        public ModifyAuditBillDetailStateDto BillDetailState { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        public string PromotionIDs { get; set; }

        public int? PriceRuleID { get; set; }
        /// <summary>
        /// This member exists only on the loaded line, not on SaleInputDetail, so it is not carried
        /// back on the next save.
        /// </summary>
        public int? PriceDetailID { get; set; }

        /// <summary>
        /// 未处理数量
        /// </summary>
        public decimal NoCompleteQty { get; set; }

        /// <summary>
        /// 零负结存预计库存数量
        /// </summary>
        public decimal? VirtualstockQty { get; internal set; }

        /// <summary>
        /// Per-line fee members mirror those on SaleInputDetail so that shared fees survive a save
        /// and reload.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
        public decimal NShareFee { get; set; }
        public decimal SumSharedPrice { get; set; }
        public decimal SumSharedTotal { get; set; }
        public decimal NSumSharedPrice { get; set; }
        public decimal NSumSharedTotal { get; set; }
    }



}
