using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    /// <summary>
    /// Output model for a requisition header as returned to list and detail views; base columns
    /// come from BuyModules_IndexBaseModel.
    /// </summary>
    public class BuyRequestBillOutputEntity : BuyModules_IndexBaseModel
    {
        public BuyRequestBillOutputEntity()
        {
            // -999 marks ImportType as unset, so a zero from the caller is never confused with the
            // default.
            this.ImportType = -999;
        }

        public DateTime? RequestDate { get; set; }
        public int WithFile { get; set; }

        public DateTime? SuggestOrderDate { get; set; }

        public int IfAudit { get; set; }

        /// <summary>
        /// Non-nullable here while the stored entity's CheckTime is nullable, so an unaudited bill
        /// maps to DateTime.MinValue.
        /// </summary>
        public DateTime CheckTime { get; set; }

        public decimal TotalQty { get; set; }

        public decimal TotalMoney { get; set; }
        public int PrePriceNum { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        public int IsStop { get; set; }

        public int IsAsk { get; set; }

        public int IsBuy { get; set; }

        public int IsOrder { get; set; }
        /// <summary>
        /// Counts of downstream bills that reference this requisition; ReachReferCount for receipts
        /// and OrderReferCount for orders.
        /// </summary>
        public int ReachReferCount { get;set;}
        public int OrderReferCount { get;set;}

        /// <summary>
        /// Not a mapped column; item lines are loaded separately and attached here.
        /// </summary>
        [IgnoreColumn]
        public List<BuyRequestBillOutputDetailEntity> Details { get; set; }

        /// <summary>
        /// Custom header fields for the front end, kept out of column mapping.
        /// </summary>
        [IgnoreColumn]
        public BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }

        [IgnoreColumn]
        public List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// -999默认值 
        /// </summary>
        public int ImportType { get; set; }
    }

    /// <summary>
    /// Output model for one item line, carrying the header's code, date and supplier so each line
    /// stands alone in list views.
    /// </summary>
    public class BuyRequestBillOutputDetailEntity : BuyModules_DetailsBaseModel
    {
        /// <summary>
        /// 当前单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 当前单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 计划状态
        /// </summary>
        public BuyRequestStateEnum PlanState { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 供应商id
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 计划停止原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 订单数量
        /// </summary>
        public decimal OrderQty { get; set; }

        /// <summary>
        /// Quantity not yet ordered in the base unit; UnOrderFloatQty is the same figure in the
        /// auxiliary unit.
        /// </summary>
        public decimal UnOrderQty { get; set; }
        public decimal UnOrderFloatQty { get; set; }

        /// <summary>
        /// 辅助单位订单数量
        /// </summary>
        public decimal OrderFloatQty { get; set; }

        /// <summary>
        /// 入库数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// Quantity not yet received in the base unit; UnReachFloatQty is the same figure in the
        /// auxiliary unit.
        /// </summary>
        public decimal UnReachQty { get; set; }
        public decimal UnReachFloatQty { get; set; }

        /// <summary>
        /// 辅助单位入库数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        /// 入库金额
        /// </summary>
        public decimal ReachTotal { get; set; }

        /// <summary>
        /// 入库折扣额
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }

        /// <summary>
        /// 入库税额 
        /// </summary>
        public decimal ReachTaxTotal { get; set; }

        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 辅助单位退货数量 
        /// </summary>
        public decimal BackFloatQty { get; set; }

        /// <summary>
        /// 退货金额
        /// </summary>
        public decimal BackTotal { get; set; }

        /// <summary>
        /// 退货折扣额
        /// </summary>
        public decimal BackDiscountTotal { get; set; }

        /// <summary>
        /// 退货税额
        /// </summary>
        public decimal BackTaxTotal { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        public Int64 FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单编码
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 停止标志
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 询价状态
        /// </summary>
        public int IsAsk { get; set; }

        /// <summary>
        /// 采购状态
        /// </summary>
        public int IsBuy { get; set; }

        /// <summary>
        /// 订货状态
        /// </summary>
        public int IsOrder { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal OrderTotal { get; set; }

        /// <summary>
        /// 订单折扣额
        /// </summary>
        public decimal OrderDiscountTotal { get; set; }

        /// <summary>
        /// 订单税额
        /// </summary>
        public decimal OrderTaxTotal { get; set; }

        /// <summary>
        /// 反馈
        /// </summary>
        public string FeedBack { get; set; }
        /// <summary>
        /// 匹配业务操作
        /// </summary>
        public string relationBilltype { get; set; }

        /// <summary>
        /// Pairs with relationBilltype to point a line at the bill it was matched to; held as a
        /// string, not Int64 like BillNumberId.
        /// </summary>
        public string relationBillNumberId { get; set; }

        /// <summary>
        /// 选型类型:0.无选型 1.加法选型 2.流程选型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// 选型比例
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 是否为MRP过来的单据
        /// </summary>
        public bool IsMrp { get; set; }
    }
}
