/*
 * Defines the data shapes for saving and reading a gathering bill. A save request arrives as a
 * GatheringBillInput header that carries lists of detail rows, goods-level completion rows and
 * bill-level completion rows. Each of these maps to its entity type through CreateMapTo, and
 * validator types are attached to the header. The output classes are filled from output entity
 * types through CreateMapFrom. Inputs mostly use nullable numbers and string dates, while outputs
 * use non-nullable values and DateTime, so unset output fields read as 0, the type default, or an
 * explicit initializer.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos
{
    /// <summary>
    /// The three Validator attributes attach header, detail and bill-define validators to this one
    /// type, so the detail rows are validated through the header input and not through
    /// GatheringBillDetailInput itself.
    /// </summary>
    [CreateMapTo(typeof(GatheringBillEntity))]
    [Validator(typeof(Validation.GatheringBillHeaderValidator))]
    [Validator(typeof(Validation.GatheringBillDetailValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class GatheringBillInput : BillEntityDto
    {

        public long BillNumberId { get; set; }
        /// <summary>
        /// BillDate is a string, so Required only rejects null, empty or whitespace-only text and
        /// does not check that the value parses as a date.
        /// </summary>
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// Required and StringLength together accept 1 to 200 characters, so a 201-character code
        /// fails with the length message.
        /// </summary>
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(200, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int? BID { get; set; }
        public string BFullName { get; set; }
        public int? DealBID { get; set; }
        public string DealBName { get; set; }
        public int? EID { get; set; }
        public string EFullName { get; set; }
        public int? DID { get; set; }
        public int? AID { get; set; }
        public string DFullName { get; set; }
        public int? SID { get; set; }
        public string SFullName { get; set; }
        public int? CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// Required on a nullable decimal only rejects null, so a rate of 0 still passes this
        /// check.
        /// </summary>
        [Required(ErrorMessage = "汇率不能为空！")]
        public decimal? Rate { get; set; }
        public int? Maker { get; set; }
        public string MakerName { get; set; }
        public int? Reviser { get; set; }
        public int? Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        public string LastUpdateTime { get; set; }
        public string CheckTime { get; set; }
        public string Posttime { get; set; }
        public decimal? TotalMoney { get; set; }
        public decimal? NTotalMoney { get; set; }
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public int? Period { get; set; }
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int? IfAudit { get; set; }
        //是否年底生成(未使用)，0： 正常；1：期初
        public bool IfYearBill { get; set; }
        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// ImportType starts as -999 instead of null, so a request that leaves it out carries -999
        /// unless the binder overwrites it, which is the same default GatheringBillOutput uses.
        /// </summary>
        public int? ImportType { get; set; } = -999;
        public int? SettleStyle { get; set; }
        //结算状态，1未结算 2部分结算 3已结算
        public int? SettleState { get; set; }
        //账户类型编号
        public int? ATID { get; set; }
        //应收科目编号
        public int? ARAPACID { get; set; }
        public string ArapacIdName { get; set; }
        public int? WriteOff { get; set; }
        /// <summary>
        /// 销账日期  运算出来的
        /// </summary>
        public string WriteOffDate { get; set; }
        /// <summary>
        /// ChargeOffBID and the charge-off and completion amounts below are non-nullable, so an
        /// omitted value arrives as 0 rather than null.
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 结算类型,1回款单，2采购退货单,3调整单,4其他付款单,5费用发生单,   6预收冲应收 7其它应付单 8调整单
        /// </summary>
        public int ChargeOffType { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public decimal NChargeOffTotal { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 是否参与对账
        /// </summary>
        public bool IsCheckAccount { get; set; }
        /// <summary>
        /// 【系统选项】对账控制参与对账单据参数
        /// </summary>
        public int Reconciliation { get; set; }
        /// <summary>
        /// None of these lists or the user-define index has an initializer, so each is null when
        /// the request omits it, and code reading them must handle null.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        public List<GatheringBillDetailInput> Details { get; set; }
        public List<CompleteTotalByGoodsInput> GoodsDetails { get; set; }
        public List<CompleteTotalByBillInput> BillDetails { get; set; }
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// FileIDList is a single string rather than a list; the header and each detail row carry
        /// their own copy.
        /// </summary>
        public string FileIDList { get; set; }
        public bool IsAllModify { get; set; }
        #region 财务退款
        public int CheckIndex { get; set; }
        #endregion

        /// <summary>
        /// 0：非固定资产初始化；1：固定资产初始化；2：生产领料关联单据
        /// </summary>
        public int IsAssetInit { get; set; }
        /// <summary>
        /// The constructor only chains to the base constructor; the -999 ImportType default comes
        /// from the property initializer, not from here.
        /// </summary>
        public GatheringBillInput() : base()
        {

        }
    }


    /// <summary>
    /// One detail row of the bill, mapped to GatheringBillDetailEntity; it has no validator
    /// attribute of its own, since detail checks are attached to GatheringBillInput.
    /// </summary>
    [CreateMapTo(typeof(GatheringBillDetailEntity))]
    public class GatheringBillDetailInput
    {
        /// <summary>
        /// __RowIndex is a non-nullable int, so a row sent without it gets 0.
        /// </summary>
        public int __RowIndex { get; set; }
        public long? BillNumberId { get; set; }
        public int? AID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string Remarks { get; set; }
        public int? TeamNo { get; set; }
        public int? ID { get; set; }
        public int? SID { get; set; }
        public int? VipID { get; set; }
        public int? OrderBillId { get; set; }
        public long? OrderBillNumberID { get; set; }
        public int? OrderBillType { get; set; }
        public decimal? Total { get; set; }
        public decimal? NTotal { get; set; }
        /// <summary>
        /// CZYEMoney and BalanceChargeMoney are nullable, so a row can leave them unset instead of
        /// sending 0.
        /// </summary>
        public decimal? CZYEMoney { get; set; }
        /// <summary>
        /// 储值结余冲应收
        /// </summary>
        public decimal? BalanceChargeMoney { get; set; }

        public int? ShowOrder { get; set; }
        public bool Draft { get; set; }
        public int? RedWord { get; set; }

        public bool IsIni { get; set; }

        public string FileIDList { get; set; }

    }

    /// <summary>
    /// A goods-level completion row mapped to CompleteTotalByGoodsEntity, which mixes nullable
    /// fields with non-nullable ones that default to 0.
    /// </summary>
    [CreateMapTo(typeof(CompleteTotalByGoodsEntity))]
    public class CompleteTotalByGoodsInput
    {
        public int __RowIndex { get; set; }
        public int? ID { get; set; }
        public long? GoodsBillNumberID { get; set; }
        public long? MoneyBillNumberID { get; set; }
        public int? InOrOut { get; set; }
        public decimal? CompleteQTY { get; set; }
        /// <summary>
        /// UnCompleteQTY is non-nullable while CompleteQTY is nullable, so an omitted completed
        /// quantity stays null but an omitted open quantity becomes 0.
        /// </summary>
        public decimal UnCompleteQTY { get; set; }
        public bool Draft { get; set; }
        public int? PID { get; set; }
        public int CostingMethod { get; set; }
        /// <summary>
        /// FullName defaults to an empty string, so a row without a name never holds null here.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        public string UserCode { get; set; }
        public int? GoodsBillID { get; set; }
        public decimal? CompleteTotal { get; set; }
        public decimal? NCompleteTotal { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public int? RedWord { get; set; }
        public int? BillType { get; set; }
        public int? ShowOrder { get; set; }
        public decimal? Rate { get; set; }
        public int? EID { get; set; }
        public decimal NTaxPrice { get; set; }
        public int CID { get; set; }
    }

    /// <summary>
    /// A bill-level completion row mapped to CompleteTotalByBillEntity; CID is non-nullable and
    /// becomes 0 when omitted, unlike the nullable EID and DealBID.
    /// </summary>
    [CreateMapTo(typeof(CompleteTotalByBillEntity))]
    public class CompleteTotalByBillInput
    {
        public int __RowIndex { get; set; }
        public long? GoodsBillNumberID { get; set; }
        public long? MoneyBillNumberID { get; set; }
        public decimal? CompleteTotal { get; set; }
        public int? ID { get; set; }
        public bool Draft { get; set; }
        public int? EID { get; set; }
        public string EFullName { get; set; }
        public decimal? NCompleteTotal { get; set; }

        public decimal NUnCompletetotal { get; set; }
        public int? GoodsBillID { get; set; }
        public int? RedWord { get; set; }
        public int? BillType { get; set; }
        public int? ShowOrder { get; set; }
        public decimal? Rate { get; set; }
        public int CID { get; set; }
        public int? DealBID { get; set; }
        public string DealBName { get; set; }
    }

    /// <summary>
    /// Declares no members of its own, so it has exactly the fields of GatheringBillInput and
    /// anything bound to it has the same shape.
    /// </summary>
    public class GatheringBillInputBalance : GatheringBillInput
    {
    }


    /// <summary>
    /// The read-side header, filled from GatheringBillOutputEntity, where the counterparts of the
    /// input's nullable ids and string times are non-nullable ints and DateTime values.
    /// </summary>
    [CreateMapFrom(typeof(GatheringBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class GatheringBillOutput : TelriDor.Web.Models.Bill.BillBase_IndexModel
    {

        public long FromBillNumberID { get; set; }
        /// <summary>
        /// FromBillType is a long, while the input header holds its bill type as the BillType enum.
        /// </summary>
        public long FromBillType { get; set; }

        public int WithFile { get; set; }

        public int BID { get; set; }
        public int DealBID { get; set; }
        public int EID { get; set; }

        public int DID { get; set; }

        public int SID { get; set; }

        public int CID { get; set; }

        public decimal Rate { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// CheckTime, Posttime and WriteOffDate are DateTime here but strings on
        /// GatheringBillInput, so moving a value between the two needs a parse or a format step.
        /// </summary>
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal NTotalMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }
        public decimal Nfppreferencemoney { get; set; }


        public int Period { get; set; }

        public string RedReason { get; set; }

        public string OrderBillCode { get; set; }

        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public bool IfYearBill { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public string SFullName { get; set; }
        public string DealbName { get; set; }
        public string DFullName { get; set; }

        public string BFullName { get; set; }

        public string EFullName { get; set; }
        public string FullName { get; set; }
        public string ArapacidName { get; set; }
        public string AuditorName { get; set; }

        /// <summary>
        /// Same -999 initializer as GatheringBillInput.ImportType, so an output whose source does
        /// not set ImportType also reads -999.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public int IsAssetInit { get; set; }

        /// <summary>
        /// As on the input, these lists have no initializer and stay null unless the mapping or the
        /// caller fills them.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        public List<GatheringBillDetailOutput> Details { get; set; }
        public List<CompleteTotalByBillOutput> BillDetails { get; set; }
        public List<CompleteTotalByGoodsOutput> GoodsDetails { get; set; }

        //财务退款
        public decimal NARTotal { get; set; }//本次应收(滚动计算，不考虑优惠)
        public decimal NPreARTotal { get; set; }//原应收(有优惠时有用)


    }

    [CreateMapFrom(true, typeof(GatheringBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class GatheringBillDetailOutput : TelriDor.Web.Models.Bill.BillBase_DetailsModel
    {
        public int AID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string Remarks { get; set; }
        public int TeamNo { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int VipID { get; set; }
        public string VipCardCode { get; set; }

        /// <summary>
        /// 储值结余冲应收
        /// </summary>
        public decimal? BalanceChargeMoney { get; set; }

        /// <summary>
        /// OrderBillId and OrderBillNumberID start at -1 instead of 0, so a row whose source never
        /// sets them reads -1, while the input row keeps them nullable.
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        public int OrderBillType { get; set; }
        public long OrderBillNumberID { get; set; } = -1;
        public decimal Total { get; set; }
        public decimal NTotal { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public string OrderBillCode { get; set; }

    }



    /// <summary>
    /// A goods-level completion row as read back, with every number non-nullable, so absent values
    /// read 0, and FullName defaulting to an empty string.
    /// </summary>
    [CreateMapFrom(true, typeof(CompleteTotalByGoodsOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CompleteTotalByGoodsOutput
    {

        public int ID { get; set; }
        public long GoodsBillNumberID { get; set; }
        public long MoneyBillNumberID { get; set; }
        public int GoodsBillID { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// Billdate is kept as a string on this row, unlike the DateTime times on
        /// GatheringBillOutput.
        /// </summary>
        public string Billdate { get; set; }
        public string BillCode { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string FullName { get; set; } = string.Empty;
        public string UserCode { get; set; }
        public string EFullName { get; set; }
        public string OrderBillCode { get; set; }
        public decimal Qty { get; set; }
        public decimal NTaxPrice { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal CompleteQTY { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// UnCompleteQty is a decimal, like CompleteQTY, so any fraction in the open quantity is
        /// kept when it is read into this field.
        /// </summary>
        public decimal UnCompleteQty { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public int RedWord { get; set; }
        public int BillType { get; set; }
        public int ShowOrder { get; set; }
        public string Remarks { get; set; }
        public decimal Rate { get; set; }

        public int EID { get; set; }

        public string EUserCode { get; set; }

        public int CID { get; set; }


    }


    /// <summary>
    /// A bill-level completion row as read back, carrying money columns such as NTotalMoney,
    /// NChargeoffTotal and NUnCompleteTotal side by side for each linked bill.
    /// </summary>
    [CreateMapFrom(true, typeof(CompleteTotalByBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class CompleteTotalByBillOutput
    {
        public long GoodsBillNumberID { get; set; }
        public long MoneyBillNumberID { get; set; }
        public string Billdate { get; set; }
        public int ID { get; set; }
        public bool Draft { get; set; }
        public string BillCode { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int EID { get; set; }
        public string EUserCode { get; set; }
        public string EFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal NChargeoffTotal { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal Nfppreferencemoney { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// IsCheckAccount and ifyearbill are strings here, whereas GatheringBillInput holds
        /// IsCheckAccount and IfYearBill as bool, so copying between them needs a conversion.
        /// </summary>
        public string IsCheckAccount { get; set; }
        public int GoodsBillID { get; set; }
        public int RedWord { get; set; }
        public string ifyearbill { get; set; }
        public int BillType { get; set; }
        public string Comment { get; set; }
        public decimal Rate { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }

        public string DealbName { get; set; }
        /// <summary>
        /// ShowOrder is non-nullable here but nullable on CompleteTotalByBillInput, so an unset
        /// order reads 0 on output.
        /// </summary>
        public int ShowOrder { get; set; }
    }

}
