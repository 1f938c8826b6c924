/*
 * Defines the data shapes for a purchase order bill, with no logic of their own. BuyOrderBillInput
 * and its BuyOrderInputDetail rows carry a bill being saved; class attributes map them onto
 * BuyOrderBillEntity and BuyOrderBillDetailEntity and attach three validators. BuyOrderBillOutput
 * and BuyOrderBillOutputDetail are filled from the output entities and returned for display. The
 * two BuyOrderWith…Dto classes, each with its own detail rows, carry a header plus lines built
 * from another bill. Nothing here derives one value from another, so totals, local-currency
 * amounts and source references must all be set by the caller or the mapper.
 */
using TelriDor;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos
{
    /// <summary>
    /// Header for a purchase order assembled from an earlier bill: handler, department and
    /// warehouse ids with their names, free-text fields, the line list and fifty custom-field
    /// slots. The EntityClass attribute is set with LowerCaseKey = true, as on the output classes.
    /// It implements the same set of user-define interfaces as BuyOrderWithSaleOrderBillDto, and
    /// its custom-field region lists the same slots, so a change to one class's slot list usually
    /// needs the same change in the other.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BuyOrderWithRequestBillDto : IBillUserDefineIndexAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IAgreeOn, IModel, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {

        public string Explain { get; set; }

        public string Comment { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        public int KId { get; set; }

        public string KFullname { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns it; code that loops over the
        /// lines must handle null as well as an empty list.
        /// </summary>
        public List<BuyOrderWithRequestBillDetailsDto> Details { get; set; }

        /// <summary>
        /// The setter is internal, so only code in this assembly can assign the branch id directly;
        /// callers outside the assembly can only read it.
        /// </summary>
        public int SId
        {
            get;
            internal set;
        }

        #region DIY自定义账款项目
        /// <summary>
        /// Slots Ud1 to Ud50 are numbered without gaps, and each slot's type is set by its number.
        /// Slots 1–15 and 32 are strings, 16–25 are nullable decimals, 26–31 are nullable ints with
        /// a name in BillDIYFullname_Ud26–31, and 33–50 are BillDisplay strings. A value belongs in
        /// the slot whose type fits it; for example, an amount cannot go in slot 5.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }
        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// Nullable, so an unset numeric slot stays null rather than 0, and a stored zero can be
        /// told apart from an empty slot.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// These six int slots each pair with the BillDIYFullname property of the same number
        /// below. For example, Ud27 holds an id and BillDIYFullname_Ud27 holds its name.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Names matching the id slots Ud26–Ud31 above. Nothing in this class keeps an id and its
        /// name in step, so whoever sets one sets the other.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// Slots 33 to 50 use the BillDisplay prefix instead of BillDIY, but they are plain strings
        /// like slots 1–15.
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        public string BillDisplay_Ud34 { get; set; }
        public string BillDisplay_Ud35 { get; set; }
        public string BillDisplay_Ud36 { get; set; }
        public string BillDisplay_Ud37 { get; set; }
        public string BillDisplay_Ud38 { get; set; }
        public string BillDisplay_Ud39 { get; set; }
        public string BillDisplay_Ud40 { get; set; }
        public string BillDisplay_Ud41 { get; set; }
        public string BillDisplay_Ud42 { get; set; }
        public string BillDisplay_Ud43 { get; set; }
        public string BillDisplay_Ud44 { get; set; }
        public string BillDisplay_Ud45 { get; set; }
        public string BillDisplay_Ud46 { get; set; }
        public string BillDisplay_Ud47 { get; set; }
        public string BillDisplay_Ud48 { get; set; }
        public string BillDisplay_Ud49 { get; set; }
        public string BillDisplay_Ud50 { get; set; }
        #endregion
    }

    /// <summary>
    /// One line of a purchase order being built from an earlier bill. It inherits the common line
    /// fields from SaleModules_DetailsBaseDto and adds this order's quantities, the source bill's
    /// identity and inspection settings.
    /// </summary>
    public class BuyOrderWithRequestBillDetailsDto : SaleModules_DetailsBaseDto, IPtypeEntityAgreeOn_Int, IPtypeEntityBaseAgreeOn<int>, IAgreeOn, IModel, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 本次订单数量
        /// </summary>
        public decimal UnOrderQty { get; set; }

        /// <summary>
        /// 本次订单辅助数量
        /// </summary>
        public decimal UnOrderFloatQty { get; set; }

        /// <summary>
        /// MapFrom reads the source member Billtype into this property, so the type of the bill a
        /// row was copied from becomes this row's origin type rather than its own type.
        /// </summary>
        [MapFrom("Billtype")]
        public int FromBilltype { get; set; }

        /// <summary>
        /// Filled from the source member BillNumberId; together with FromBilltype it records which
        /// bill this line came from.
        /// </summary>
        [MapFrom("BillNumberId")]
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// Filled from the source member ID, the row id within the source bill, so one source bill
        /// can feed several lines that differ only in this value.
        /// </summary>
        [MapFrom("ID")]
        public int FromBillID { get; set; }

        /// <summary>
        /// Filled from the source member BillCode, the human-readable number of the source bill,
        /// carried along for display next to the numeric ids.
        /// </summary>
        [MapFrom("BillCode")]
        public string FromBillCode { get; set; }

        /// <summary>
        /// Per-line stop flag; the header classes carry their own IsStop, so a header and its lines
        /// can disagree.
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 检测方式
        /// 0表示不检测，1表示手工检测，2表示自动检测
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 检测比例
        /// </summary>
        public decimal PQRatio { get; set; }
    }

    /// <summary>
    /// Input for saving a purchase order. It is marked Serializable and implements IObjectClone.
    /// CreateMapTo maps it onto BuyOrderBillEntity, and three Validator attributes attach header,
    /// detail and user-define checks. The [Required] and [StringLength] attributes from
    /// System.ComponentModel.DataAnnotations set field-level rules alongside those validators.
    /// </summary>
    [Serializable]
    [CreateMapTo(typeof(BuyOrderBillEntity))]
    [Validator(typeof(BuyOrderBillHeaderValidator))]
    [Validator(typeof(BuyOrderBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class BuyOrderBillInput : BillEntityDto, IObjectClone
    {
        /// <summary>
        /// Numeric identity of the bill, as opposed to the human-readable Billcode further down.
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// Kept as an int index; BuyOrderBillOutput carries a CheckIndex of the same type.
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// Flag stored alongside the MultAType list below; this class does not check one against
        /// the other.
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 账套类型
        /// </summary>
        public int? AID { get; set; }
        /// <summary>
        /// 单据往来单位
        /// </summary>
        [Required(ErrorMessage = "往来单位不能为空！")]
        public int DealBID { get; set; }
        /// <summary>
        /// Display name for DealBID; this class does not check that the two agree.
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 结算单位
        /// </summary>
        [Required(ErrorMessage = "结算单位不能为空！")]
        public int BID { get; set; }
        /// <summary>
        /// Display name for BID, set separately from the id.
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 业务员与经手人是一样的
        /// </summary>
        [Required(ErrorMessage = "经手人不能为空！")]
        public int? EID { get; set; }
        /// <summary>
        /// EID is nullable, so [Required] fails when it is null; a set id is accepted whatever its
        /// value.
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        [Required(ErrorMessage = "出货仓库不能为空！")]
        public int? KID { get; set; }
        /// <summary>
        /// KID is nullable, so [Required] fails when it is null; KFullName is only the matching
        /// display text.
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public int? SID { get; set; }
        /// <summary>
        /// SID is nullable, so [Required] rejects null. The branch id here is publicly settable,
        /// unlike the SId on the BuyOrderWith…Dto classes.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 单据(操作)日期
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// Kept as a string like BillDate, so parsing and format checks happen outside this class.
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 单据(编号)
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string Billcode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType Billtype { get; set; }
        /// <summary>
        /// 单据产生日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Like CreateDate, a non-nullable DateTime, so an instance that never sets it holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 货品金额
        /// </summary>
        public decimal? TotalMoney { get; set; }
        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal? NTotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal? TotalQty { get; set; }
        /// <summary>
        /// 期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Second free-text field beside Comment; the BuyOrderWith…Dto classes carry both under the
        /// same names.
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// Name of the Maker user id, set separately; Reviser has no matching name property.
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 优惠
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 默认税率(0表示不含税，1表示含税)
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 单据状态:正常、红冲、已审核
        /// </summary>
        public int BillStatus { get; set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        public string WayMode { get; set; }
        /// <summary>
        /// 运输单号
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 件数
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 承运商
        /// </summary>
        public int? CarrierUnitID { get; set; }
        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public int? DID { get; set; }
        /// <summary>
        /// DID is nullable, so [Required] fails on null; DFullName is its display text.
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 是否到账提醒
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// 提醒类型
        /// 前提条件是IsyAlert为true
        /// 0：延后，1：指定日期
        /// </summary>
        public string DelayType { get; set; }
        /// <summary>
        /// 延后天数，只有当Delaytype==0的时候才用到
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 指定日期称，只有当Delaytype==1的时候才用到
        /// </summary>
        public DateTime DelayDate { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 定金
        /// </summary>
        public decimal? Deposit { get; set; }
        /// <summary>
        /// 定金本币
        /// </summary>
        public decimal? NDeposit { get; set; }

        #region 币别类
        /// <summary>
        /// 币别id
        /// </summary>
        public int? CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }
        #endregion

        /// <summary>
        /// Plain int with no nullable form, so it is 0 unless set; BuyOrderBillOutput carries the
        /// same property.
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        /// <summary>
        /// Paired with PreferenceMoney. Per the comment on NTotalMoney, the N prefix marks a
        /// local-currency amount, and nothing here converts it through Rate, so both values must be
        /// supplied.
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned; each row is a BuyOrderInputDetail,
        /// which maps on its own to BuyOrderBillDetailEntity.
        /// </summary>
        public List<BuyOrderInputDetail> Details { get; set; }

        /// <summary>
        /// Reuses ATypeDetailEntity directly instead of a DTO, the same type
        /// BuyOrderBillOutput.MultAType carries.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 商品是否被引用
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 款项是否被引用
        /// </summary>
        public bool IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 单据是否完成
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 单据自定义项列表，3个map属性为：BID，BillType，ID
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 款项自定义项列表，3个map属性为：BID，BillType，ID，DetailID，DID，Indexid
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }

        /// <summary>
        /// 附件的id列表，多个用“|”分开
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 是否批量创建源单
        /// </summary>
        public bool GenerateBill { get; set; }

        /// <summary>
        /// 表单折扣金额
        /// </summary>
        public decimal? DiscountMoney { get; set; }
        /// <summary>
        /// Local-currency counterpart of DiscountMoney; nullable like the rest of the input
        /// amounts.
        /// </summary>
        public decimal? NDiscountMoney { get; set; }

        /// <summary>
        /// 整单服务折扣
        /// </summary>
        public decimal? ServiceDiscountMoney { get; set; }
        /// <summary>
        /// Local-currency counterpart of ServiceDiscountMoney.
        /// </summary>
        public decimal? NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// Local-currency counterpart of TaxMoney.
        /// </summary>
        public decimal? NTaxMoney { get; set; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal? TotalInMoney { get; set; }
        /// <summary>
        /// Local-currency counterpart of TotalInMoney. BuyOrderBillOutput spells the pair
        /// TotalinMoney and NTotalinMoney, with a lower-case "in".
        /// </summary>
        public decimal? NTotalInMoney { get; set; }

        /// <summary>
        /// Enum-typed source type for the header, separate from the long FromBillNumberID above.
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// Ints rather than bools, starting at 0 explicitly, which is also the default for int;
        /// BuyOrderBillOutput declares the same two with the same starting value.
        /// </summary>
        public int IsPQDone { get; set; } = 0;
        /// <summary>
        /// Same int-flag form as IsPQDone; BuyOrderBillOutput declares it with the same starting
        /// value.
        /// </summary>
        public int IsPQBillRefer { get; set; } = 0;

        /// <summary>
        /// 是否修改审核单
        /// </summary>
        public int ModifyAuditBill { get; set; } = 0;

        /// <summary>
        /// Identity of a related order bill, kept apart from the FromBill… references; each detail
        /// row has its own OrderBillNumberID and OrderBillID.
        /// </summary>
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// Enum type of the bill named by OrderBillNumberID.
        /// </summary>
        public BillType OrderBilltype { get; set; }

        /// <summary>
        /// 是否从订单搜索进入
        /// </summary>
        public int FromSearchOrder { get; set; } = 0;

        /// <summary>
        /// -1表示无，需要计算，2000年
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 单号自动生成
        /// </summary>
        public bool AutoBillCode { get; set; }
    }

    /// <summary>
    /// One line of BuyOrderBillInput. It is Serializable, derives from GridRowDataEntity and maps
    /// through CreateMapTo onto BuyOrderBillDetailEntity. Dates are carried as strings and most
    /// quantities and amounts as nullable decimals, so unset values stay null until mapped.
    /// </summary>
    [Serializable]
    [CreateMapTo(typeof(BuyOrderBillDetailEntity))]
    public class BuyOrderInputDetail : GridRowDataEntity
    {
        /// <summary>
        /// Row position carried with the line data.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// Owning bill's numeric id, repeated on each row; this class does not check that it
        /// matches BuyOrderBillInput.BillNumberId.
        /// </summary>
        public long BillNumberID { get; set; }
        public string BillDate { get; set; }
        /// <summary>
        /// 商品id
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Nullable, unlike the non-nullable ID above.
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 表体计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 货品代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 货品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// Per-line warehouse name for the per-line KID; lines can name a warehouse other than the
        /// header's KID.
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// The unit fields carry the main unit (MUnit…) and the auxiliary "float" unit (FloatUnit…)
        /// that ReachQty and ReachFloatQty are counted in.
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        public string MUnitMsg { get; set; }
        public string MUnit { get; set; }
        public string MUnitCode { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        /// <summary>
        /// Per-line reach date as a string, separate from the header's ReachDate.
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? ReachQty { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal? ReachFloatQty { get; set; }
        /// <summary>
        /// Nullable, like the rest of the Reach… totals; the N-prefixed twin holds the
        /// local-currency figure.
        /// </summary>
        public decimal? ReachDiscountTotal { get; set; }
        /// <summary>
        /// 本次累计折让金额
        /// </summary>
        public decimal? ReachNDiscountTotal { get; set; }
        /// <summary>
        /// Tax total for this line, with ReachNTaxTotal as its local-currency twin.
        /// </summary>
        public decimal? ReachTaxTotal { get; set; }
        public decimal? ReachNTaxTotal { get; set; }
        /// <summary>
        /// Nullable here but a non-nullable decimal on BuyOrderBillOutputDetail, where an unset
        /// value reads as 0.
        /// </summary>
        public decimal? ReferQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 库位Id
        /// </summary>
        public int? CargoID { get; set; }
        /// <summary>
        /// CargoID, CargofullName and CargoKID describe one storage location. CargoID is nullable
        /// while CargoKID is a plain int, so a line with no location still carries CargoKID 0.
        /// </summary>
        public string CargofullName { get; set; }
        public int CargoKID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public BillType FromBillType { get; set; } = BillType.BUYORDER_VCHTYPE;
        /// <summary>
        /// 旧系统中，此处要发生变化，FromBillNumber指向的是商品表，新的系统中，可以指向到订货单，采购增单单据编号
        /// 但此处也要有前面的那个值，因为要去搜索
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源源单(无论是订货单还是采购增单)
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 采购申请来源属性
        /// </summary>
        public long RequestBillNumberID { get; set; }
        /// <summary>
        /// 采购申请来源源单
        /// </summary>
        public int RequestBillID { get; set; }
        /// <summary>
        /// 订货询价来源属性
        /// </summary>
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// 订货询价来源源单
        /// </summary>
        public int AskBillID { get; set; }
        /// <summary>
        /// 货品影射ID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 货品影射名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 存货成本自定义
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批次号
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
        public bool IsService { get; set; }
        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }
        public int ShowOrder { get; set; }
        /// <summary>
        /// Nullable per-line handler id, separate from the header's EID; EFullName is its name.
        /// </summary>
        public int? Eid { get; set; }
        public string EFullName { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 是否被引用
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 行是否完成
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// Both nullable, so a line with no pricing rule leaves them null rather than 0.
        /// </summary>
        public int? PriceRuleID { get; set; }
        public int? PriceDetailID { get; set; }
        /// <summary>
        /// The line-level alert fields use int? and string, while BuyOrderBillInput uses string
        /// DelayType and DateTime DelayDate, so copying between the two needs a type conversion.
        /// </summary>
        public int? DelayType { get; set; }
        public int? DelayDay { get; set; }
        public string DelayDate { get; set; }
        public bool? CanAlert { get; set; }
        /// <summary>
        /// Int id with its code text in PBUsercode; the two are set separately.
        /// </summary>
        public int PBUsercodeID { get; set; }
        public string PBUsercode { get; set; }
        /// <summary>
        /// Source bill number as text, beside the numeric FromBillNumberID and FromBillID.
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 判断这个仓库顺序是否参与自动生成销售单
        /// 此处传递的是父对象的这个值
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        #region 报检属性
        /// <summary>
        /// 检验方式
        /// </summary>
        public int PQType { get; set; } = 0;
        /// <summary>
        /// 检验比例
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 订货单必填字段
        /// </summary>
        public long OrderBillNumberID { get; set; }

        /// <summary>
        /// Row id that goes with OrderBillNumberID, following the same long-plus-int pairing as the
        /// other source references.
        /// </summary>
        public int OrderBillID { get; set; }
        #endregion
    }

    #region 出参类
    /// <summary>
    /// Bill header returned to the client. CreateMapFrom fills it from BuyOrderBillOutputEntity,
    /// and EntityClass sets LowerCaseKey = true. Unlike BuyOrderBillInput, its amounts are
    /// non-nullable decimals, so an unset amount reads as 0. Several fields also change type:
    /// ModifyAuditBill is a bool, BillStatus a string, DelayType an int and DelayDate a string.
    /// </summary>
    [CreateMapFrom(typeof(BuyOrderBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyOrderBillOutput : BuyModules_IndexBaseModel
    {
        /// <summary>
        /// 是否修改审核单
        /// </summary>
        public bool ModifyAuditBill { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// Warehouse name for KID, which here is a non-nullable int rather than the int? used on
        /// input.
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// String reach date, matching the input header.
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 是否有附件
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 货品金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 优惠
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 默认税率(0表示不含税，1表示含税)
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 单据状态:正常、红冲、已审核
        /// </summary>
        public string BillStatus { get; set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        public string WayMode { get; set; }
        /// <summary>
        /// 运输单号
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 件数
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 承运商
        /// </summary>
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// Name for CarrierUnitID, which here is a non-nullable int, so a bill with no carrier
        /// shows 0.
        /// </summary>
        public string CarrierunitFullname { get; set; }
        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 是否到账提醒
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// 提醒类型
        /// 前提条件是IsyAlert为true
        /// 0：延后，1：指定日期
        /// </summary>
        public int DelayType { get; set; }
        /// <summary>
        /// 延后天数，只有当Delaytype==0的时候才用到
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 指定日期称，只有当Delaytype==1的时候才用到
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 定金
        /// </summary>
        public decimal Deposit { get; set; }
        /// <summary>
        /// 定金本币
        /// </summary>
        public decimal NDeposit { get; set; }
        /// <summary>
        /// Non-nullable int, the same as on BuyOrderBillInput.
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal TotalinMoney { get; set; }
        /// <summary>
        /// 价税合计本币
        /// </summary>
        public decimal NTotalinMoney { get; set; }
        /// <summary>
        /// 结算方式索引
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 是否终止状态
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 是否被引用
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 是否被款项引用
        /// </summary>
        public bool IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 单据是否完成
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 账款费用账套
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 表体列表
        /// </summary>
        public List<BuyOrderBillOutputDetail> Details { get; set; } 

        /// <summary>
        /// 应收账款
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 应付账款
        /// </summary>
        public decimal APTotal { get; set; }

        /// <summary>
        /// 预收账款
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 预付账款
        /// </summary>
        public decimal PreAPTotal { get; set; }

        /// <summary>
        /// 往来单位应收应付余额
        /// </summary>
        public decimal ArapBalance { get; set; }

        /// <summary>
        /// Decimal balance kept beside ArapBalance; the two are separate properties and this class
        /// does not derive one from the other.
        /// </summary>
        public decimal AparBalance { get; set; }

        /// <summary>
        /// The setter is internal, so only code in this assembly can set the grid type; outside
        /// code can only read it.
        /// </summary>
        public int GridType { get; internal set; }

        /// <summary>
        /// Nullable, unlike the other output amounts, so a missing value stays null here instead of
        /// 0.
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// Int flags starting at 0, matching the same pair on BuyOrderBillInput.
        /// </summary>
        public int IsPQDone { get; set; } = 0;
        public int IsPQBillRefer { get; set; } = 0;

        /// <summary>
        /// -1，2000
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// One line of BuyOrderBillOutput, filled by CreateMapFrom from BuyOrderBillOutputDetailEntity.
    /// It adds delivered, returned, referenced and inspection quantities to the common fields from
    /// BuyModules_DetailsBaseDto. Every quantity is a non-nullable decimal; each main-unit quantity
    /// has an auxiliary FloatQty twin.
    /// </summary>
    [CreateMapFrom(typeof(BuyOrderBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyOrderBillOutputDetail : BuyModules_DetailsBaseDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 是否到账提醒
        /// </summary>
        public bool CanAlert { get; set; }

        /// <summary>
        /// 提醒类型
        /// 前提条件是IsyAlert为true
        /// 0：延后，1：指定日期
        /// </summary>
        public int DelayType { get; set; }

        /// <summary>
        /// 延后天数，只有当Delaytype==0的时候才用到
        /// </summary>
        public int DelayDay { get; set; }

        /// <summary>
        /// 指定日期称，只有当Delaytype==1的时候才用到
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// 是否强制预警
        /// </summary>
        public bool IsStopAlarm { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal BackQty { get; set; }
        /// <summary>
        /// 退货辅助数量
        /// </summary>
        public decimal BackFloatQty { get; set; }
        /// <summary>
        /// String reach date per line, as on BuyOrderInputDetail.
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 本次累计
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }
        /// <summary>
        /// 本次累计
        /// </summary>
        public decimal ReachNDiscountTotal { get; set; }
        /// <summary>
        /// 本次累计
        /// </summary>
        public decimal ReachTaxTotal { get; set; }
        /// <summary>
        /// 本次累计
        /// </summary>
        public decimal ReachNTaxTotal { get; set; }
        /// <summary>
        /// 参照数量
        /// </summary>
        public decimal ReferQty { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源源单
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源源单类型
        /// </summary>
        public BillType FromBillType { get; set; }
        /// <summary>
        /// 来源单据编号
        /// </summary>
        public string FromBillCode { get; set; }
        /// <summary>
        /// Both are strings with lower-case leading letters, unlike the typed FromBillType and the
        /// long FromBillNumberID above, so consumers get the related bill's type and id as text.
        /// </summary>
        public string relationBilltype { get; set; }
        public string relationBillNumberId { get; set; }

        /// <summary>
        /// 采购申请来源属性
        /// </summary>
        public long RequestBillNumberID { get; set; }
        /// <summary>
        /// 采购申请来源源单
        /// </summary>
        public int RequestBillID { get; set; }
        /// <summary>
        /// 订货询价来源属性
        /// </summary>
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// 订货询价来源源单
        /// </summary>
        public int AskBillID { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 存货成本自定义
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批次号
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
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 是否被引用
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 行是否完成
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// Both nullable, as on BuyOrderInputDetail.
        /// </summary>
        public int? PriceRuleID { get; set; }
        public int? PriceDetailID { get; set; }
        /// <summary>
        /// Nullable, unlike the other quantities in this class, so an unset value reads as null
        /// rather than 0.
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
        /// <summary>
        /// Int flag rather than bool, like the IsPQ… flags on the header.
        /// </summary>
        public int IfPromotion { get; set; }
        /// <summary>
        /// 是否已被调拨
        /// </summary>
        public bool IsAllotBillRefer { get; set; }
        /// <summary>
        /// 行是否完成调拨
        /// </summary>
        public bool IsAllotDone { get; set; }

        #region 报检属性
        /// <summary>
        /// Inspection method and ratio, followed by reported, checked, qualified, concession and
        /// rejected quantities, each with an auxiliary FloatQty twin. PQType starts at 0, the same
        /// starting value as BuyOrderInputDetail.PQType.
        /// </summary>
        public int PQType { get; set; } = 0;

        /// <summary>
        /// Decimal ratio with no range check here; the numbers it is compared against are computed
        /// elsewhere.
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 报检数量
        /// </summary>
        public decimal PQReachQty { get; set; }
        /// <summary>
        /// 报检辅助数量
        /// </summary>
        public decimal PQReachFloatQty { get; set; }
        /// <summary>
        /// 质检数量
        /// </summary>
        public decimal QCReachQty { get; set; }
        /// <summary>
        /// 质检辅助数量
        /// </summary>
        public decimal QCReachFloatQty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal PQQualifiedQty { get; set; }
        /// <summary>
        /// 合格辅助数量
        /// </summary>
        public decimal PQQualifiedFloatQty { get; set; }
        /// <summary>
        /// 让步数量
        /// </summary>
        public decimal PQConcessionQty { get; set; }
        /// <summary>
        /// 让步辅助数量
        /// </summary>
        public decimal PQConcessionFloatQty { get; set; }
        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal PQRejectQty { get; set; }
        /// <summary>
        /// 不合格辅助数量
        /// </summary>
        public decimal PQRejectFloatQty { get; set; }
        /// <summary>
        /// 是否被引用
        /// </summary>
        public bool IsPqRefer { get; set; }
        /// <summary>
        /// 需求料
        /// </summary>
        public bool IsMrp { get; set; }
        #endregion
    }
    #endregion

    /// <summary>
    /// Header for a purchase order assembled from another bill. It differs from
    /// BuyOrderWithRequestBillDto by adding currency id and rate and three fee-account lists. Its
    /// Details hold BuyOrderWithSaleOrderDetailsDto rows. It implements the same user-define
    /// interfaces and lists the same fifty custom slots, so the two classes' slot lists move
    /// together.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BuyOrderWithSaleOrderBillDto : IBillUserDefineIndexAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IAgreeOn, IModel, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn
    {
        public string Explain { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Non-nullable, unlike the int? CID on BuyOrderBillInput, so an unset currency reads as 0.
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// Non-nullable decimal, so an unset rate reads as 0 rather than null, unlike the decimal?
        /// Rate on BuyOrderBillInput.
        /// </summary>
        public decimal Rate { get; set; }

        public int KId { get; set; }

        public string KFullname { get; set; }

        public int EID { get; set; }

        public string EFullName { get; set; }

        public int DID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until set; it holds BuyOrderWithSaleOrderDetailsDto
        /// rows, not the request-bill detail type.
        /// </summary>
        public List<BuyOrderWithSaleOrderDetailsDto> Details { get; set; }


        /// <summary>
        /// Same internal-setter rule as the other DTO's SId: only code in this assembly can assign
        /// it.
        /// </summary>
        public int SId
        {
            get;
            internal set;
        }
        #region 下推账款

        /// <summary>
        /// These three lists are the only properties in the class marked IgnoreColumn, so handling
        /// that honours that attribute skips them while processing the plain fields. Each reuses an
        /// entity type directly rather than a DTO.
        /// </summary>
        [IgnoreColumn]
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }
        /// <summary>
        /// Fee account entries carried with the header and also marked IgnoreColumn.
        /// </summary>
        [IgnoreColumn]
        public List<FeeAccountEntity> FeeAccount { get; set; }
        /// <summary>
        /// Fee detail rows, also marked IgnoreColumn, carried beside FeeAccount.
        /// </summary>
        [IgnoreColumn]
        public List<FeeDetailEntity> FeeDetails { get; set; }
        #endregion

        #region DIY自定义账款项目
        /// <summary>
        /// Same slot layout as on BuyOrderWithRequestBillDto. Slots 1–15 and 32 are strings, 16–25
        /// nullable decimals, 26–31 nullable ints with names, and 33–50 BillDisplay strings.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }
        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// Nullable decimals, so an empty numeric slot stays null rather than reading as 0.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }
        /// <summary>
        /// Id slots whose names sit in BillDIYFullname_Ud26–31 just below; both parts must be set
        /// together.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Names for the id slots Ud26–Ud31 above; nothing here keeps them in step with the ids.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// BillDisplay slots 33 to 50, strings like slots 1–15 despite the different prefix.
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        public string BillDisplay_Ud34 { get; set; }
        public string BillDisplay_Ud35 { get; set; }
        public string BillDisplay_Ud36 { get; set; }
        public string BillDisplay_Ud37 { get; set; }
        public string BillDisplay_Ud38 { get; set; }
        public string BillDisplay_Ud39 { get; set; }
        public string BillDisplay_Ud40 { get; set; }
        public string BillDisplay_Ud41 { get; set; }
        public string BillDisplay_Ud42 { get; set; }
        public string BillDisplay_Ud43 { get; set; }
        public string BillDisplay_Ud44 { get; set; }
        public string BillDisplay_Ud45 { get; set; }
        public string BillDisplay_Ud46 { get; set; }
        public string BillDisplay_Ud47 { get; set; }
        public string BillDisplay_Ud48 { get; set; }
        public string BillDisplay_Ud49 { get; set; }
        public string BillDisplay_Ud50 { get; set; }
        #endregion
    }
}
