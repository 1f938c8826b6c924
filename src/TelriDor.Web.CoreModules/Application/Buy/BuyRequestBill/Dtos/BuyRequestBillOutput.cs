using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos
{
    /// <summary>
    /// 采购申请单输出
    /// </summary>
    [CreateMapFrom(typeof(BuyRequestBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class BuyRequestBillOutput : BuyModules_IndexBaseModel
    {
        /// <summary>
        /// Set from the output entity mapping; nothing in these files uses it.
        /// </summary>
        public int WithFile { get; set; }

        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; }

        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// Non-nullable here while the input's CheckTime is nullable, so a missing value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CheckTime { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// 表头税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 表头折扣
        /// </summary>
        public decimal Discount { get; set; }

        public Int32 IsStop { get; set; }

        public Int32 IsAsk { get; set; }

        public Int32 IsBuy { get; set; }

        public Int32 IsOrder { get; set; }

        /// <summary>
        /// 导入类型 ：100（单据导入）
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 到货单已引用的单据数量
        /// </summary>
        public int ReachReferCount { get; set; }

        /// <summary>
        /// 订单已引用的单据数量
        /// </summary>
        public int OrderReferCount { get; set; }

        public List<BuyRequestBillOutputDetail> Details { get; set; }

        /// <summary>
        /// 自定义表头参数
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义表体参数
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// 采购申请单出口表体实体
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(BuyRequestBillOutputDetailEntity))]
    public class BuyRequestBillOutputDetail : BuyModules_DetailsBaseDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 采购计划单\采购申请单\采购订单状态标识|采购计划单\采购申请单\采购订单|拒绝处理
        /// </summary>
        public BuyRequestStateEnum PlanState { get; set; }

        /// <summary>
        /// 需求日期
        /// </summary>
        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 虚拟的库存数量
        /// </summary>
        public decimal? VirtualstockQty { get; set; }

        /// <summary>
        /// 供货单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 供货单位
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// Kept nullable here, while EID and DealBID on this class are non-nullable and default to
        /// 0 when absent.
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 停购原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 计订货数量
        /// </summary>
        public decimal OrderQty { get; set; }

        /// <summary>
        /// 浮动计订货数量
        /// </summary>
        public decimal OrderFloatQty { get; set; }

        /// <summary>
        /// 计已收货数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 计已收货金额
        /// </summary>
        public decimal ReachTotal { get; set; }

        /// <summary>
        /// 折扣已收货金额
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }

        /// <summary>
        /// 含税已收货金额
        /// </summary>
        public decimal ReachTaxTotal { get; set; }

        /// <summary>
        /// 计已退货数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 浮动计已退货数量
        /// </summary>
        public decimal BackFloatQty { get; set; }

        /// <summary>
        /// 计已退货金额
        /// </summary>
        public decimal BackTotal { get; set; }

        /// <summary>
        /// 折扣已退货金额
        /// </summary>
        public decimal BackDiscountTotal { get; set; }

        /// <summary>
        /// 含税已退货金额
        /// </summary>
        public decimal BackTaxTotal { get; set; }

        /// <summary>
        /// 来源单据主表ID【标识从哪个采购计划单、采购申请单、采购订单生成的】
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源采购计划单、采购申请单、采购订单表体ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源采购计划单、采购申请单、采购订单表体BillType Id
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 来源单据
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 是否停购：如果计划单停购，不允许计划单下游转单操作
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 是否请购：如果计划单请购为是，计划单下游【采购申请单、采购订单】表体记录自动添加
        /// </summary>
        public int IsAsk { get; set; }

        /// <summary>
        /// 是否采购
        /// </summary>
        public int IsBuy { get; set; }

        /// <summary>
        /// 是否订货
        /// </summary>
        public int IsOrder { get; set; }

        /// <summary>
        /// 回馈类型：100未处理 101正常回馈 102不生成回馈
        /// </summary>
        public string FeedBack { get; set; }

        /// <summary>
        /// 业务参数BillNumberId=一：采购申请；二：采购订单计划
        /// </summary>
        public string relationBilltype { get; set; }

        /// <summary>
        /// 业务参数BillNumberId=一：单据编号id；二：预估销售表idid
        /// </summary>
        public string relationBillNumberId { get; set; }

        /// <summary>
        /// 是否MRP用
        /// </summary>
        public bool IsMrp { get; set; }
    }
}
