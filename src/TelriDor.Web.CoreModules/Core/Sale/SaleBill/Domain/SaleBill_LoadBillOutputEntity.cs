using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    /// <summary>
    /// Header of a sales bill as returned by the load call; the base model supplies the common
    /// index fields, and the goods lines sit in Details.
    /// </summary>
    public class SaleBill_LoadBillOutputEntity : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// Starts at -999 rather than 0, so a bill that never had an import type set can be told
        /// apart from one set to zero.
        /// </summary>
        public int ImportType { get; set; } = -999;

        #region 单据属性

        /// <summary>
        /// 发货仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 单据总金额
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 非本位币的单据总金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 已完成金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 非本位币的已完成金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// Sum of the goods amounts in the base currency; the N-prefixed twin holds the same figure
        /// in the non-base currency.
        /// </summary>
        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// Preference amount taken off the bill, in base currency, with NPreferenceMoney as its
        /// non-base counterpart.
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// Charge-off amounts in both currencies, the bill ID they were charged against, and the
        /// kind of charge-off.
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        public decimal ChargeOffTotal { get; set; }
        public int ChargeOffBID { get; set; }
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 单头预设值税率(单据生成时由前台传递进来)
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣,(原始折扣率)
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// Kept next to MultAType; when a bill settles through several accounts, the account list
        /// travels in MultAType.
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// 物品总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物流方式
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 来源单据ＮＢ
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 整张单据的折扣额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 非本位币整张单据的折扣额
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 整张单据的服务性折扣额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 非本位币整张单据的服务性折扣额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 整张单据的税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 非本位币整张单据的税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 是不是草稿状态的单据
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否修改审核
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 是否开启成本核算
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// Stored as an integer; no range is enforced here.
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 计费单位（承运单位）ID
        /// </summary>
        public int CarrierUnitID { get; set; }

        /// <summary>
        /// 计费单位（承运单位）名称
        /// </summary>
        public string CarrierunitFullname { get; set; }

        /// <summary>
        /// 红冲原由
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 标识已经核销，和业务员服务星所有相关的
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 过账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 绿色为正，红色为负
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// The write-off, check and post times are non-nullable DateTime, so a bill that has not
        /// reached those steps carries DateTime.MinValue unless the loader sets another value.
        /// </summary>
        public int WithFile { get; set; }
        public DateTime WriteOffDate { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        /// <summary>
        /// Integer flag; the model puts no limit on its values.
        /// </summary>
        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// 开单金额(冲红单据=发票金额)
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        /// <summary>
        /// 非本位币的开单金额(冲红单据=发票金额)
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 归还状态标识
        /// </summary>
        public bool IsLend { get; set; }

        /// <summary>
        /// 保存标识（0：不审核，2：审核）
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 无进度天数
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// Accounting period the bill belongs to.
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// Display names read in with the bill for the outbound warehouse, the bill itself, the
        /// trading unit, the poster and the auditor, so the page needs no second lookup.
        /// </summary>
        public string KOutFullName { get; set; }

        public string FullName { get; set; }

        public string ArapacidName { get; set; }

        public string PosterName { get; set; }

        public string AuditorName { get; set; }

        /// <summary>
        /// 预收单数量
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 应收款余额
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 应付款余额
        /// </summary>
        public decimal APTotal { get; set; }

        /// <summary>
        /// 预收款余额
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 预付款余额
        /// </summary>
        public decimal PreAPTotal { get; set; }

        /// <summary>
        /// 往来余额--本位币
        /// </summary>
        public decimal ArapBalance { get; set; }

        /// <summary>
        /// 资金流向方向( 1、借 ； 2、贷 ；本方向 = 3)
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 收付判断类型 (预付/预收 = 9，应收款= 1,应收款减少=-1，应付款=2)
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 单据头常用下拉框的状态信息
        /// </summary>
        public ModifyAuditBillIndexState BillIndexState { get; set; }

        #endregion

        #region 单据明细

        /// <summary>
        /// Goods lines of the bill. The list is null unless the loader fills it, so callers should
        /// not assume an empty list.
        /// </summary>
        public List<SaleBillOutputDetailEntity> Details { get; set; }

        #endregion

        /// <summary>
        /// B-prefixed balances sit beside ARTotal, APTotal, PreARTotal and PreAPTotal as a second
        /// set of the same four figures; the two sets are not tied together here.
        /// </summary>
        public decimal BARTotal { get; set; }

        public decimal BAPTotal { get; set; }

        public decimal BPreARTotal { get; set; }

        public decimal BPreAPtotal { get; set; }

        #region 费用合理化

        /// <summary>
        /// Fee fields are nullable, so null (no fee data) stays distinct from a fee of zero. Per
        /// its comment, FeeTotalInMoney is the goods total plus TotalFee, for example 1000 + 50 =
        /// 1050.
        /// </summary>
        public FeePayType FeePayType { get; set; }

        /// <summary>
        /// 单据总费用
        /// </summary>
        public decimal? TotalFee { get; set; }

        /// <summary>
        /// 非本位币单据总费用
        /// </summary>
        public decimal? NTotalFee { get; set; }

        /// <summary>
        /// 总金额（商品总金额+总费用）
        /// </summary>
        public decimal? FeeTotalInMoney { get; set; }

        /// <summary>
        /// 非本位币总金额（商品非本位币总金额+总费用）
        /// </summary>
        public decimal? NFeeTotalInMoney { get; set; }

        /// <summary>
        /// 本位币总分摊费用
        /// </summary>
        public decimal? ShareFee { get; set; }

        /// <summary>
        /// 非本位币总分摊费用
        /// </summary>
        public decimal? NShareFee { get; set; }

        /// <summary>
        /// 费用总账户
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }

        /// <summary>
        /// 总费用明细
        /// </summary>
        public List<FeeDetailEntity> FeeDetails { get; set; }


        #endregion

    }
}
