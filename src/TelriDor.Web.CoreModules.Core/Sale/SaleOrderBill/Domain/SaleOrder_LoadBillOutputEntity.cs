using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    /// <summary>
    /// 销售订单
    /// </summary>
    [Serializable]
    public class SaleOrder_LoadBillOutputEntity : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// 单位id
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 预达日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 本位币总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 订货账期
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 单据完成
        /// </summary>
        public bool BillOver { get; set; }
        /// <summary>
        /// 整单优惠
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 整单服务费
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string BillStatus { get; set; }
        /// <summary>
        /// 运输方式
        /// </summary>
        public string WayMode { get; set; }
        /// <summary>
        /// 运单号
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 发货件数
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 打包方式
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 物流公司ID
        /// </summary>
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string CarrierunitFullname { get; set; }
        /// <summary>
        /// 是否需要审核
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 允许预警
        /// </summary>
        public bool CanAlert { get; set; }
        /// <summary>
        /// 预警规则类型
        /// </summary>
        public int DelayType { get; set; }
        /// <summary>
        /// 预警规则时间段
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 预警日期
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// 单据执行状态
        /// </summary>
        public string OrderState { get; set; }

        /// <summary>
        /// 来源销售订单单据编码
        /// </summary>
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 订金原币金额
        /// </summary>
        public decimal Deposit { get; set; }
        /// <summary>
        /// 订金本位币金额
        /// </summary>
        public decimal NDeposit { get; set; }
        /// <summary>
        /// 指定预收款账期
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 应收款原币金额
        /// </summary>
        public decimal TotalinMoney { get; set; }
        /// <summary>
        /// 应收款本位币金额
        /// </summary>
        public decimal NTotalinMoney { get; set; }
        /// <summary>
        /// 单据业务状态[0：受理-1:未受理-2-已受理-3-不予受理-4：作废]
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 上游单据执行状态
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 是否被下游业务单据关联，是[1]，否[0]
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 是否被下游财务流水关联，是[1]，否[0]
        /// </summary>
        public bool IsMoneyBillRefer { get; set; }
        /// <summary>
        /// 数量已到，单据完成
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 会员卡
        /// </summary>
        public int VipId { get; set; }
        /// <summary>
        /// 多账期账款分配
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 子订单清单
        /// </summary>
        public List<SaleOrder_LoadBillOutputDetailEntity> Details { get; set; }

        /// <summary>
        /// 下游销售出库单数量已到，单据完成
        /// </summary>
        public bool IsAllotBillRefer { get; set; }

        /// <summary>
        /// 调拨单数量已到，单据完成
        /// </summary>
        public bool IsAllotDone { get; set; }

        /// <summary>
        /// 下游采购订单来源
        /// </summary>
        public bool IsBuyOrderRefer { get; set; }

        /// <summary>
        /// 下游采购订单执行数量已到，单据完成
        /// </summary>
        public bool IsBuyOrderDone { get; set; }

        /// <summary>
        /// 是否自制品生产任务单下达
        /// </summary>
        public bool IsSelfMadeTaskRefer { get; set; }
        /// <summary>
        /// 完工已到齐？
        /// </summary>
        public bool IsSelfMadeDone { get; set; }

        /// <summary>
        /// 是否委外生产任务单下达
        /// </summary>
        public bool IsSubcontractTaskRefer { get; set; }
        /// <summary>
        /// 是否委外生产任务单完成
        /// </summary>
        public bool IsSubcontractDone { get; set; }

        /// <summary>
        /// 是否MRP计算过
        /// </summary>
        public bool IsMRPRefer { get; set; }

        /// <summary>
        /// 是否采购到货
        /// </summary>
        public bool IsBuyBillRefer { get; set; }

        /// <summary>
        /// 是否采购入库
        /// </summary>
        public bool IsBuyDone { get; set; }
    }
    /// <summary>
    /// 销售订单实体类
    /// </summary>
    [Serializable]
    public class SaleOrder_LoadBillOutputDetailEntity : SaleModules_DetailsBaseModel
    {
        /// <summary>
        /// 数据库判断类型枚举
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 允许预警
        /// </summary>
        public  bool CanAlert { get; set; }
        /// <summary>
        /// 预警规则类型
        /// </summary>
        public int DelayType { get; set; }
        /// <summary>
        /// 预警规则时间段
        /// </summary>
        public int DelayDay { get; set; }
        /// <summary>
        /// 预警日期
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// 预警已计算
        /// </summary>
        public bool IsStopAlarm { get; set; }
        /// <summary>
        /// 预达日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 累计到货数量
        /// </summary>
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 累计已调拨数量
        /// </summary>
        public decimal AllotQty { get; set; }
        /// <summary>
        /// 累计到货辅数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 累计到货折扣后金额
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }
        /// <summary>
        /// 本位币累计到货折扣后金额
        /// </summary>
        public decimal ReachNDiscountTotal { get; set; }
        /// <summary>
        /// 累计到货服务费金额
        /// </summary>
        public decimal ReachTaxTotal { get; set; }
        /// <summary>
        /// 本位币累计到货服务费金额
        /// </summary>
        public decimal ReachNTaxTotal { get; set; }
        /// <summary>
        /// 累计已被下游单据引用记账数量
        /// </summary>
        public decimal ReferQty { get; set; }
        /// <summary>
        /// 来源订单单据编码ID
        /// </summary>
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 来源订单明细行主键ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public BillType FromBillType { get; set; }
        /// <summary>
        /// 需求计划单据编码ID
        /// </summary>
        public int RequestBillNumberID { get; set; }
        /// <summary>
        /// 需求计划明细行主键ID
        /// </summary>
        public int RequestBillID { get; set; }
        /// <summary>
        /// 需求单据编码ID
        /// </summary>
        public int AskBillNumberID { get; set; }
        /// <summary>
        /// 需求明细单据编码ID
        /// </summary>
        public int AskBillID { get; set; }
        /// <summary>
        /// 实际成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 实际成本序号
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 产品批次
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
        /// 上游单据执行状态
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 休眠原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 是否被下游单据关联，是[1]，否[0]
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 本行数量已到，单据完成
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 本行数量已到，调拨完成
        /// </summary>
        public bool IsAllotDone { get; set; }
        /// <summary>
        /// 下游销售出库单数量已到
        /// </summary>
        public bool IsAllotBillRefer { get; set; }

        /// <summary>
        /// 下游采购订单对本单据明细的执行数量
        /// </summary>
        public decimal? BuyOrderReferQty { get; set; }

        /// <summary>
        /// bom类型
        /// </summary>
        public int BomType { get; set; }
        /// <summary>
        /// bom状态（审核、审批）
        /// </summary>
        public string BomStatus { get; set; }

        /// <summary>
        /// 是否自制品生产任务单下达
        /// </summary>
        public bool IsSelfMadeTaskRefer { get; set; }
        /// <summary>
        /// 完工已到齐？
        /// </summary>
        public bool IsSelfMadeDone { get; set; }
        /// <summary>
        /// 生产任务单数量
        /// </summary>
        public decimal? SelfMadeTaskQty { get; set; }

        /// <summary>
        /// 是否委外生产任务单下达
        /// </summary>
        public bool IsSubcontractTaskRefer { get; set; }
        /// <summary>
        /// 是否委外生产任务单完成
        /// </summary>
        public bool IsSubcontractDone { get; set; }
        /// <summary>
        /// 委外任务数量
        /// </summary>
        public decimal? SubcontractTaskQty { get; set; }

        /// <summary>
        /// 是否MRP计算过
        /// </summary>
        public bool IsMRPRefer { get; set; }

        /// <summary>
        /// 是否采购到货
        /// </summary>
        public bool IsBuyBillRefer { get; set; }

        /// <summary>
        /// 是否采购入库
        /// </summary>
        public bool IsBuyDone { get; set; }

        /// <summary>
        /// 采购到货数量
        /// </summary>
        public decimal? BuyBillReferQty { get; set; }
        /// <summary>
        /// 采购入库数量
        /// </summary>
        public decimal? BuyBillReachQty { get; set; }
    }
}
