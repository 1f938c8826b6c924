using System;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    /// <summary>
    /// 采购订单加载对象类
    /// </summary>
    public class BuyBill_LoadBillEntity : BuyModules_IndexBaseModel
    {
        /// <summary>
        /// 采购部门ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// Holds the user id of whoever posted the bill; PosterName carries that user's display
        /// name.
        /// </summary>
        public int Poster { get; set; }
        //审核时间
        public DateTime CheckTime { get; set; }
        //过账时间
        public DateTime Posttime { get; set; }
        //货款合计
        public decimal TotalMoney { get; set; }
        //外币货款合计
        public decimal NTotalMoney { get; set; }
        //折扣额
        public decimal DiscountMoney { get; set; }
        //外币折扣额
        public decimal NDiscountMoney { get; set; }
        //服务折扣额
        public decimal ServiceDiscountMoney { get; set; }
        //外币服务折扣额  
        public decimal NServiceDiscountMoney { get; set; }
        //税额合计
        public decimal TaxMoney { get; set; }
        //外币税额合计
        public decimal NTaxMoney { get; set; }
        //价税合计
        public decimal TotalInMoney { get; set; }
        //外币价税合计
        public decimal NTotalInMoney { get; set; }
        //入库完成额
        public decimal IniCompleteTotal { get; set; }
        //外币入库完成额
        public decimal IniNCompleteTotal { get; set; }
        //本位币已执行合计
        public decimal CompleteTotal { get; set; }
        //外币已执行合计
        public decimal NCompleteTotal { get; set; }
        //现金折扣额   
        public decimal PreferenceMoney { get; set; }
        //外币现金折扣额
        public decimal NPreferenceMoney { get; set; }
        //核销应收应付单ID
        public int ChargeOffBID { get; set; }
        //核销单据类别
        public int ChargeOffType { get; set; }
        //本位币核销金额
        public decimal ChargeOffTotal { get; set; }
        //外币核销金额
        public decimal NChargeOffTotal { get; set; }
        //数量合计
        public decimal TotalQty { get; set; }
        /// <summary>
        /// Header-level discount and tax rates, kept apart from the money amounts DiscountMoney and
        /// TaxMoney.
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// Tax is a rate, while TaxMoney and NTaxMoney are the resulting amounts in base and
        /// foreign currency.
        /// </summary>
        public decimal Tax { get; set; }
        //付款天数
        public int Period { get; set; }
        //冲账原因
        public string RedReason { get; set; }
        //草稿标识
        public bool Draft { get; set; }
        //审核标识  
        public int IfAudit { get; set; }
        //是否为红单
        public int RedWord { get; set; }
        //年初建账
        public bool IfYearBill { get; set; }
        //销售终止
        public bool IfStopMoney { get; set; }
        //结算类别
        public int SettleStyle { get; set; }
        /// <summary>
        /// Settlement state is kept separately from the settlement type SettleStyle above.
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// Count of prepaid price entries. It is an int, so it is always present even when no price
        /// was given.
        /// </summary>
        public int PrePriceNum { get; set; }
        //单价有效天数
        public int? AlertDay { get; set; }
        //是否发票参照 
        public int IsInvoiceRefer { get; set; }
        //开票额
        public decimal InvoiceMoney { get; set; }
        //开票额(外币)
        public decimal NInvoiceMoney { get; set; }
        //订单流水号
        public int FromBillNumberID { get; set; }
        //单据类别
        public int FromBillType { get; set; }
        //是否出借 
        public bool IsLend { get; set; }
        // 是否pos销售
        public bool IsFromPos { get; set; }
        //账款类别 
        public int ATID { get; set; }
        //账款科目
        public int ARAPACID { get; set; }
        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillcode { get; set; }
        /// <summary>
        /// 件數
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        ///  承运人Id
        /// </summary> 
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 承运人名称
        /// </summary>
        public string CarrierunitFullname { get; set; }
        /// <summary>
        ///发货地址
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// 冲账
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 冲账日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否是已审核单修改
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 审核流程的索引
        /// </summary> 
        public int CheckIndex { get; set; }
        /// <summary>
        /// 导入类型 默认-999正常导入 判断>=19为Excel导入单据列表数量
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 采购部门名称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 账款类别名称
        /// </summary>
        public string ArapacidName { get; set; }

        /// <summary>
        /// 过账人名称
        /// </summary> 
        public string PosterName { get; set; }

        /// <summary>
        /// 审核人名称
        /// </summary> 
        public string AuditorName { get; set; }

        /// <summary>
        /// 应收余额
        /// </summary> 
        public decimal ARTotal { get; set; }
        /// <summary>
        /// 应付余额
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
        /// 客户应收余额
        /// </summary> 
        public decimal ArapBalance { get; set; }
        /// <summary>
        /// 营销折扣后金额
        /// </summary> 
        public decimal afterpreference { get; set; }
        /// <summary>
        /// 多账款类别数组
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据详情状态接口 是否已执行 是否下游是否冻结
        /// </summary>
        public ModifyAuditBillIndexState BillIndexState { get; set; }
        /// <summary>
        /// 采购订单表体
        /// </summary>
        public List<BuyBill_LoadBill_DetailEntity> Details { get; set; }

    }
}
