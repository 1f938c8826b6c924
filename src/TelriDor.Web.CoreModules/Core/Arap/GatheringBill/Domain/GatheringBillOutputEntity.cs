using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    //单据主表实体
    public class GatheringBillOutputEntity : BillBase_IndexModel
    { 
        /// <summary>
        /// Marked obsolete and must not be relied on; it is still declared so existing mappings
        /// keep binding without errors.
        /// </summary>
        [Obsolete("请勿使用该字段！")]
        public long FromBillNumberID { set; get; }
        /// <summary>
        /// Type of the source bill. It is declared long even though the other bill type fields are
        /// int.
        /// </summary>
        public long FromBillType { set; get; }
        /// <summary>
        /// Attachment indicator for the voucher, held as an int rather than a bool.
        /// </summary>
        public int WithFile { set; get; }
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 该往来单位所属客户，根据此值，会有相应的统计
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// Salesperson id; its display name is in EFullName.
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 店铺Id
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 核算单位Id
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 过账人Id
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// Display name belonging to the Poster id.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 折本位币
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 折本币
        /// </summary>
        public decimal NTotalMoney { get; set; }

        ///<summary>
        /// 优惠金额折本位币
        ///</summary>
        public decimal PreferenceMoney { get; set; }
        ///<summary>
        /// 优惠金额折本币
        ///</summary>
        public decimal NPreferenceMoney { get; set; }
        //客户优惠券金额
        public decimal Nfppreferencemoney { get; set; }

        /// <summary>
        /// Accounting period the voucher belongs to.
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Reason recorded when the voucher is reversed in red.
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿，1草稿，0非草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// Held as a plain int here, while the domain entity uses IfAuditStatus; any mapping
        /// between the two has to convert between int and enum.
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// Red-reversal flag as an int; per the detail comments it is 1 for a red-reversed bill.
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否期初结存单
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 0正常、1预付款满额核销、2预收款满额核销、3挂账、4免收（付）
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 0未核销、1已核销、2部分核销
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 账套Id
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 会计科目-针对多账户制
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 0未转，1已转，2部分转
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        //店铺名称
        public string SFullName { get; set; }

        /// <summary>
        /// Name of the customer in DealBID. The casing differs from BFullName, so anything that
        /// maps by name must use exactly this spelling.
        /// </summary>
        public string DealbName { get; set; }

        //部门名称
        public string DFullName { get; set; }

        //往来单位名称
        public string BFullName { get; set; }

        //业务员名称
        public string EFullName { get; set; }

        /// <summary>
        /// Name field kept apart from BFullName, SFullName and EFullName; which record it names
        /// depends on the query that fills it.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Display name of the accounting item in ARAPACID.
        /// </summary>
        public string ArapacidName { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 源单单号   当前单据是由某张源单转换而来时，保存源单单号，如果没有，则返回空字符串""
        /// </summary>
        public string OrderBillCode { get; set; }

        /// <summary>
        /// Defaults to -999 like the domain entity, so an unset value stays apart from real import
        /// types such as 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// Int mirror of the same field on the domain entity.
        /// </summary>
        public int IsAssetInit { get; set; }

        /// <summary>
        /// Multi-account entry lines, carried over unchanged from the domain shape.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        //单据明细
        public List<GatheringBillDetailOutputEntity> Details { get; set; }

        //应收发票明细
        public List<CompleteTotalByBillOutputEntity> BillDetails { get; set; }

        //应收商品明细
        public List<CompleteTotalByGoodsOutputEntity> GoodsDetails { get; set; }

    }


    //单据明细表
    public class GatheringBillDetailOutputEntity : BillBase_DetailsModel
    {
        /// <summary>
        /// 账户Id
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// Display name of the account in AID.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// User-facing code of the account in AID.
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// Free-text remark for this account line.
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 更换所属店铺之前的单据表体标识
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 店铺Id
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Display name of the shop in SID.
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 会员Id
        /// </summary>
        public int VipID { get; set; }

        /// <summary>
        /// 销售会员卡号
        /// </summary>
        public string VipCardCode { get; set; }

        /// <summary>
        /// 使用余额抵扣金额，会员卡账户时，应收金额使用卡内余额和现金输入
        /// </summary>
        public decimal BalanceChargeMoney { get; set; }

        /// <summary>
        /// 源单类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 源单Id
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        /// <summary>
        /// 源单单据流水号
        /// </summary>
        public long OrderBillNumberID { get; set; } = -1;
        /// <summary>
        /// 本位币金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 是否草稿，保存为草稿时，此字段为1，已保存为正式单据时，此字段为0
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否是红字，入库、出库、往来单据红冲时，该字段为1
        /// </summary>
        public int RedWord { get; set; }

        //源单单号
        public string OrderBillCode { get; set; }
    }

    /// <summary>
    /// 应收商品冲销
    /// </summary>
    public class CompleteTotalByGoodsOutputEntity
    {
        /// <summary>
        /// 对应信息表ID
        /// </summary>
        public int ID { set; get; }
        /// <summary>
        /// 往来单位对账单/销货单流水号
        /// </summary>
        public long GoodsBillNumberID { get; set; }
        /// <summary>
        /// 收款单流水号
        /// </summary>
        public long MoneyBillNumberID { set; get; }
        /// <summary>
        /// 销货单/对账单ID
        /// </summary>
        public int GoodsBillID { set; get; }
        /// <summary>
        /// 草稿标志，保存为草稿时，此字段为1，已保存为正式单据时，此字段为0
        /// </summary>
        public bool Draft { set; get; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string Billdate { set; get; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { set; get; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { set; get; }
        /// <summary>
        /// WLToERP没有用
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string UserCode { set; get; }
        /// <summary>
        /// Display name of the salesperson in EID.
        /// </summary>
        public string EFullName { set; get; }
        /// <summary>
        /// 销货/退货数量
        /// </summary>
        public decimal Qty { set; get; }
        /// <summary>
        /// 单价本位币
        /// </summary>
        public decimal NTaxPrice { set; get; }
        /// <summary>
        /// 销货/退货金额
        /// </summary>
        public decimal NTotalMoney { set; get; }
        /// <summary>
        /// Quantity already written off. It is decimal, as UnCompleteQty is, so a fractional
        /// remainder is carried in both.
        /// </summary>
        public decimal CompleteQTY { set; get; }
        /// <summary>
        /// 已冲金额本位币 
        /// </summary>
        public decimal CompleteTotal { set; get; }
        /// <summary>
        /// 已冲金额本币
        /// </summary>
        public decimal NCompleteTotal { set; get; }
        /// <summary>
        /// 未冲数量
        /// </summary>
        public decimal UnCompleteQty { set; get; }
        /// <summary>
        /// 未冲金额本币
        /// </summary>
        public decimal NUnCompleteTotal { set; get; }
        /// <summary>
        /// 是否是红字，入库、出库、往来单据红冲时，该字段为1
        /// </summary>
        public int RedWord { set; get; }
        /// <summary>
        /// 单据类型 0：销货开票，1：销货退货开票，2：其他应收开票
        /// </summary>
        public int BillType { set; get; }
        /// <summary>
        /// Sort order of the row when shown.
        /// </summary>
        public int ShowOrder { set; get; }
        /// <summary>
        /// Starts as an empty string rather than null, so display code can read it without a null
        /// check.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        /// <summary>
        /// Free-text remark for this goods row.
        /// </summary>
        public string Remarks { set; get; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { set; get; }
        /// <summary>
        /// Salesperson id; EUserCode and EFullName describe the same person.
        /// </summary>
        public int EID { set; get; }
        /// <summary>
        /// User-facing code of the salesperson in EID.
        /// </summary>
        public string EUserCode { set; get; }
        /// <summary>
        /// 核算单位Id
        /// </summary>
        public int CID { set; get; }
    }

    /// <summary>
    /// 应收冲销额
    /// </summary>
    public class CompleteTotalByBillOutputEntity
    {
        /// <summary>
        /// Serial number of the statement or sales bill being written off; it pairs with
        /// MoneyBillNumberID to link the two bills.
        /// </summary>
        public long GoodsBillNumberID { get; set; }
        /// <summary>
        /// 收款单流水号
        /// </summary>
        public long MoneyBillNumberID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string Billdate { set; get; }
        /// <summary>
        /// 明细表id
        /// </summary>
        public int ID { set; get; }
        /// <summary>
        /// 草稿标志，保存为草稿时，此字段为1，已保存为正式单据时，此字段为0
        /// </summary>
        public bool Draft { set; get; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { set; get; }
        /// <summary>
        /// Shop id, named in SFullName.
        /// </summary>
        public int SID { set; get; }
        /// <summary>
        /// Display name of the shop in SID.
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// Salesperson id, described by EUserCode and EFullName.
        /// </summary>
        public int EID { set; get; }
        /// <summary>
        /// User-facing code of the salesperson in EID.
        /// </summary>
        public string EUserCode { set; get; }
        /// <summary>
        /// Display name of the salesperson in EID.
        /// </summary>
        public string EFullName { set; get; }
        /// <summary>
        /// Accounting unit id, named in CFullName.
        /// </summary>
        public int CID { set; get; }
        /// <summary>
        /// Display name of the accounting unit in CID.
        /// </summary>
        public string CFullName { get; set; }
        /// <summary>
        /// 本币应收额
        /// </summary>
        public decimal NTotalMoney { set; get; }
        /// <summary>
        /// 本币发票额
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 核销总额
        /// </summary>
        public decimal NChargeoffTotal { set; get; }
        /// <summary>
        /// 本币开票核销额
        /// </summary>
        public decimal NInvoiceMoney { set; get; }
        /// <summary>
        /// 本币优惠额
        /// </summary>
        public decimal NPreferenceMoney { set; get; }
        /// <summary>
        /// 核销未核额
        /// </summary>
        public decimal NUnCompleteTotal { set; get; }
        /// <summary>
        /// 核销已核额
        /// </summary>
        public decimal NCompleteTotal { set; get; }
        /// <summary>
        /// 对账标志
        /// </summary>
        public string IsCheckAccount { set; get; }
        /// <summary>
        /// 销货单ID
        /// </summary>
        public int GoodsBillID { set; get; }
        /// <summary>
        /// Red-reversal flag as an int, 1 when the bill is red-reversed.
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// Held as a string rather than a bool, and its lowercase name must match the column it is
        /// bound from.
        /// </summary>
        public string ifyearbill { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { set; get; }
        /// <summary>
        /// 单据主体
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public string DealbName { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { set; get; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { set; get; }
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int BID { set; get; }
        /// <summary>
        /// 客户Id
        /// </summary>
        public int DealBID { set; get; }
        /// <summary>
        /// 进出类型
        /// </summary>
        public int InOrOut { set; get; }

        #region 自定义列字段

        /// <summary>
        /// Custom columns 1 to 15 and 32 are strings, 16 to 25 are nullable decimals, and 26 to 31
        /// are ints. The suffix fixes which custom column each one binds to, so renumbering them
        /// breaks that binding.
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

        public int BillDIY_Ud26 { get; set; }

        public int BillDIY_Ud27 { get; set; }

        public int BillDIY_Ud28 { get; set; }

        public int BillDIY_Ud29 { get; set; }

        public int BillDIY_Ud30 { get; set; }

        public int BillDIY_Ud31 { get; set; }

        public string BillDIY_Ud32 { get; set; }

        #endregion
    }


}
