/*
 * Holds one sale bill in memory: its header fields together with the detail lines, custom-defined
 * fields, fee accounts and multi-account entries. The sale bill domain service reads this object
 * during save and pass handling. Most numeric fields start at zero and most flags at false, so a
 * freshly built entity describes an empty bill until callers fill it in.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public class SaleBillEntity
    {
        /// <summary>
        /// Zero on a bill not yet stored. The save handler treats a value above zero as an existing
        /// bill that may need record deduction.
        /// </summary>
        public long BillNumberId { get; set; }
        public bool IsAllModify { get; set; }
        public bool IsIni { get; set; }
        /// <summary>
        /// Only SALE_VCHTYPE triggers fee generation and price write-back after a pass, while every
        /// type still gets BtypeRecordByPid processing.
        /// </summary>
        public BillType BillType { get; set; }
        public int SID { get; set; } = 0;//往来单位ID
        public int KOutID { get; set; } = 0;//对象ID
        /// <summary>
        /// Kept as a string and passed as-is to the record services along with the bill id and
        /// type.
        /// </summary>
        public string BillDate { get; set; }//单据日期
        public string? BillCode { get; set; }
        public int EID { get; set; } = 0;
        public string? EFullName { get; set; }//业务人员名称
        public int Maker { get; set; } = 0;
        public string? MakerName { get; set; }//制单人
        public int DID { get; set; } = 0;
        public string? DFullName { get; set; }//部门名称
        public string? Comment { get; set; }//备注
        public string? Explain { get; set; }//说明
        public int BID { get; set; } = 0;//台帐ID
        /// <summary>
        /// Copied into every detail record built for deduction on save.
        /// </summary>
        public int DealBID { get; set; } = 0;//往来科目ID
        public int AID { get; set; } = 0;//科目ID
        public int CID { get; set; } = 0;//收支项目ID
        public decimal TotalInMoney { get; set; } = 0;//未汇总
        public decimal NTotalInMoney { get; set; } = 0;//累计已收款
        public decimal IniCompleteTotal { get; set; } = 0;//初始结存
        public decimal IniNCompleteTotal { get; set; } = 0;//初始未结存
        public decimal CompleteTotal { get; set; } = 0;//结算金额
        public decimal NCompleteTotal { get; set; } = 0;//累计已结算
        public decimal TotalMoney { get; set; }= 0;//本币总金额
        public decimal NTotalMoney { get; set; } = 0;//外币总金额
        public decimal PreferenceMoney { get; set; } = 0;//优惠金额
        public decimal NPreferenceMoney { get; set; }= 0;//本币优惠金额
        public decimal NChargeOffTotal { get; set; } = 0;//本币欠款金额
        public decimal ChargeOffTotal { get; set; } = 0;//外币欠款金额
        public int ChargeOffBID { get; set; } = 0;//全款核销ID
        public int ChargeOffType { get; set; }= 0;//核销方式
        public decimal Tax { get; set; } = 0;//税额
        /// <summary>
        /// Discount and Rate have no initializer, so both are 0 until assigned, unlike the fields
        /// that carry an explicit default.
        /// </summary>
        public decimal Discount { get; set; }//折扣
        public decimal Rate { get; set; }//汇率
        public int ARAPACID { get; set; } = 0;
        public int Atid { get; set; } = 0;//记账方式
        public decimal TotalQty { get; set; }= 0;//总数量
        public string? WayBillcode { get; set; }//运单号
        public string? ArticlesNumber { get; set; }//件数
        public string? PackWay { get; set; }//包装方式
        public bool IfMulAccount { get; set; } = false;//是否多次收付款
        /// <summary>
        /// Like the other list properties, this one starts null rather than empty, so it must be
        /// assigned before anything enumerates it.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public int VipId { get; set; } = 0;//网上商城ID
        public long FromBillNumberID { get; set; } = 0;//来源单号ID
        public int FromBillType { get; set; } = 0;//来源单号类型
        public decimal DiscountMoney { get; set; } = 0;//优惠金额
        public decimal NDiscountMoney { get; set; } = 0;//本币优惠金额
        public decimal ServiceDiscountMoney { get; set; } = 0;//零售服务费折扣
        public decimal NServiceDiscountMoney { get; set; } = 0;//本币零售服务费折扣
        public decimal TaxMoney { get; set; } = 0;//外币税额
        public decimal NTaxMoney { get; set; }= 0;//本币税额
        public bool Draft { get; set; }= false;//是否草稿
        public int ModifyAuditBill { get; set; } = 0;//修改审核单
        public bool CostSale { get; set; } = false;
        public int CheckIndex { get; set; }= 0;//审核人
        public int CarrierUnitID { get; set; } = 0;//承运单位ID
        public string? RedReason { get; set; }//红冲原因
        public int WriteOff { get; set; } = 0;//红冲人
        public int Reviser { get; set; } = 0;//修改人
        public int Poster { get; set; } = 0;//记账人
        public int RedWord { get; set; } = 0;//正单ID
        /// <summary>
        /// DateTime fields that are never set hold DateTime.MinValue, because these properties
        /// cannot be null.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; } //单据最后更新时间
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        public int IsInvoiceRefer { get; set; }//是否参考开票
        /// <summary>
        /// Nullable, so null means no invoice amount was given, which is different from an amount
        /// of 0.
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        public decimal? NInvoiceMoney { get; set; }
        public string DeliveryAddress { get; set; }//配送地址
        public bool IsLend { get; set; }//外借单
        /// <summary>
        /// Starts at -999 rather than 0, so an untouched value can be told apart from an explicit
        /// 0.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public IfAuditStatus IfAudit { get; set; }// 是否需要审核
        public int Period { get; set; }

        #region ERP
        public decimal ARTotal { get; set; } = 0.00M;
        public decimal APTotal { get; set; } = 0.00M;
        public decimal PreARTotal { get; set; } = 0.00M;
        public decimal PreAPTotal { get; set; } = 0.00M;
        public int PrePriceNum { get; set; }
        public int IsImport { get; set; } = 0;
        #endregion
        public int AlertDay { get; set; } = 9999;
        public string? PayTag { get; set; }
        public long BeforePromoteBillnumberId { get; set; }
        /// <summary>
        /// When an existing bill's core data changes on save, each line's ID, PID, Price, Qty and
        /// DiscountTotal feed the deduction records, and the list must be non-null in that case.
        /// </summary>
        public List<SaleBillDetailEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        public List<UserDefineFeeAccountEntity>? UserDefineFeeAccount { get; set; }
        public bool SkipVirtualStock { get; set; } = false;
        public bool SkipCostPrice { get; set; } = false;
        /// <summary>
        /// Defaults to false. The save handler takes a flag of the same name that, when true on an
        /// existing bill, triggers record deduction.
        /// </summary>
        public bool IsCruxDataModify { get; set; } = false;
        public int SettleStyle { get; set; }
        public int SettleState { get; set; }
        /// <summary>
        /// Explicitly null by default, which matches the implicit default of the other nullable
        /// strings.
        /// </summary>
        public string? FileIDList { get; set; } = null;
        public string? DzPrintGuid { get; set; }
        /// <summary>
        /// After a sale bill passes, ValetAdvances routes to gather-and-pay generation and every
        /// other value routes to fee generation.
        /// </summary>
        public FeePayType FeePayType { get; set; }
        /// <summary>
        /// 总费用合计
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 总费用合计(外币)
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 外币累计收付款
        /// </summary>
        public decimal FeeTotalInMoney { get; set; }
        /// <summary>
        /// 本币累计收付款
        /// </summary>
        public decimal NFeeTotalInMoney { get; set; }
        /// <summary>
        /// FeeAccount has no initializer and no nullable annotation, yet it still starts null.
        /// FeeDetails is marked nullable.
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }
        public List<FeeDetailEntity>? FeeDetails { get; set; }
    }
}
