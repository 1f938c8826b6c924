using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    /// <summary>
    /// 销售订单
    /// </summary>
    [Serializable]
    public class SaleOrder_SaveBillEntity
    {
        /// <summary>
        /// 单据编码唯一Id
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// Left unset, this flag is false, so a caller that omits it is read as not using multiple
        /// accounts. MultAType is a separate list and is not cleared or checked against this flag
        /// here.
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 业务账套
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 业务组
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 业务经手人
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 预达日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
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
        /// 销售订单备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 销售订单说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }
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
        public int BillStatus { get; set; }
        /// <summary>
        /// The default is -999 rather than 0, so a caller that never sets ImportType can be told
        /// apart from one that sets 0. Keep this default if the property is read anywhere to detect
        /// "not supplied". IsImport is a separate field and does not share this default.
        /// </summary>
        public int ImportType { get; set; } = -999;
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
        /// 是否需要审核
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int DID { get; set; }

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
        /// 本位币内币别ID
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 折算率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 指定预收款账期
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 公共往来户
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 应收款原币金额
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 应收款本位币金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 单据业务状态[0：受理-1:未受理-2-已受理-3-不予受理-4：作废]
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 上游单据执行“休眠”状态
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
        /// 调拨单数量已到，单据完成
        /// </summary>
        public bool IsAllotDone { get; set; }

        /// <summary>
        /// 多账期账款分配
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 会员卡
        /// </summary>
        public int VipId { get; set; }
        /// <summary>
        /// 子表
        /// </summary>
        public List<SaleOrderBillDetailEntity> Details { get; set; }
        /// <summary>
        /// 单据自定义项
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 明细自定义项
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 实物库存[是否跳过虚库占用检查]
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        //定金信息
        public decimal? ndeposit { get; set; }

        /// <summary>
        /// 单据附件列表
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 非系统保存标记
        /// </summary>
        public int IsImport { get; set; }
        /// <summary>
        /// 整单优惠
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 本位币整单优惠
        /// </summary>
        public decimal NDiscountMoney { get; set; }
        /// <summary>
        /// 服务费金额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }
        /// <summary>
        /// 本位币服务费金额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }
        /// <summary>
        /// 整单折扣金额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 本位币整单折扣金额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 下游销售出库单数量已到，单据完成
        /// </summary>
        public bool IsAllotBillRefer { get; set; }

        /// <summary>
        /// 下游采购订单执行数量已到，单据完成
        /// </summary>
        public bool IsBuyOrderDone { get; set; }

        /// <summary>
        /// 下游采购订单来源
        /// </summary>
        public bool IsBuyOrderRefer { get; set; }

        /// <summary>
        /// 计划是否下达 是否MRP下达
        /// </summary>
        public bool IsMRPRefer { get; set; }
        /// <summary>
        /// 自制品生产任务单来源
        /// </summary>
        public bool IsSelfMadeTaskRefer { get; set; }
        /// <summary>
        /// 委外生产任务单来源
        /// </summary>
        public bool IsSubcontractTaskRefer { get; set; }
        /// <summary>
        /// 下游采购入库 [采购单]来源，是[1]，否[0]
        /// </summary>
        public bool IsBuyBillRefer { get; set; }

        /// <summary>
        /// The public parameterless constructor lets serializers and mappers create the object
        /// before filling its properties. It sets nothing, so Details, MultAType, UserDefineDetail
        /// and UserDefineIndex stay null until assigned. Code that reads them must handle null, not
        /// only an empty list. ImportType still gets -999 from its initializer.
        /// </summary>
        public SaleOrder_SaveBillEntity()
        {
        }
    }

    /// <summary>
    /// 销售订单实体类
    /// </summary>
    [Serializable]
    public class SaleOrderBillDetailEntity
    {
        /// <summary>
        /// UI层行序列号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编码唯一Id
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 数据库判断类型枚举
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 产品分类ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成本核算方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 记账数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 累计已调拨数量
        /// </summary>
        public decimal AllotQty { get; set; }
        /// <summary>
        /// 无税单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 本位币无税单价
        /// </summary>
        public decimal NPrice { get; set; }
        /// <summary>
        /// 无税金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 本位币无税金额
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 本位币折扣单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }
        /// <summary>
        /// 优惠后金额
        /// </summary>
        public decimal DiscountTotal { get; set; }
        /// <summary>
        /// 本位币优惠后金额
        /// </summary>
        public decimal NDiscountTotal { get; set; }
        /// <summary>
        /// 服务费
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 服务费单价
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 本位币服务费单价
        /// </summary>
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 服务费金额
        /// </summary>
        public decimal TaxTotal { get; set; }
        /// <summary>
        /// 本位币服务费金额
        /// </summary>
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 本位币折扣金额
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 数量单位id
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 是否基本计量单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 数量单位折算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 数量单位说明
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 无税单价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 本位币无税单价
        /// </summary>
        public decimal NMPrice { get; set; }
        /// <summary>
        /// 数量单位优惠前单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// 本位币数量单位优惠前单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }
        /// <summary>
        /// 数量单位服务费单价
        /// </summary>
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// 本位币数量单位服务费单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }
        /// <summary>
        /// 辅计量单位id
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅计量单位折算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅计量单位说明
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 辅计量单位内容
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 辅计量单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 预达日期
        /// </summary>
        public string ReachDate { get; set; }
        /// <summary>
        /// 累计到货数量
        /// </summary>
        public decimal ReachQty { get; set; }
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
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 产品档案主表主键ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 来源订单单据编码ID
        /// </summary>
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 来源订单明细行主键ID
        /// </summary>
        public int FromBillID { get; set; }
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
        /// 需求计划行主键ID
        /// </summary>
        public int ItemID { get; set; }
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
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 上游单据执行状态
        /// </summary>
        public bool IsStop { get; set; }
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
        /// 休眠原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 价格方案单据ID
        /// </summary>
        public int PriceDetailID { get; set; }
        /// <summary>
        /// 价格方案规则ID
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 参考成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }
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
        /// 允许预警
        /// </summary>
        public bool CanAlert { get; set; }

        /// <summary>
        ///  0：非优惠产品【默认】；1：优惠产品
        /// </summary>
        public int IfPromotion { get; set; }

        /// <summary>
        /// 订单暂存列[下游采购订单对本单据明细的执行数量]
        /// </summary>
        public decimal? BuyOrderReferQty { get; set; }

        /// <summary>
        /// 订单暂存列[FromBillType]
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// bom类型
        /// </summary>
        public int BomType { get; set; } = 1;

        /// <summary>
        /// The parameterless constructor is kept for serializers and mappers that build the row
        /// before filling it. Property initializers still run, so BomType starts at 1 on a new row.
        /// The matching field on SaleOrder_LoadBillOutputDetailEntity has no initializer and starts
        /// at 0, so an unset value does not stay the same when copied between the two types.
        /// </summary>
        public SaleOrderBillDetailEntity()
        {

        }


    }
}
