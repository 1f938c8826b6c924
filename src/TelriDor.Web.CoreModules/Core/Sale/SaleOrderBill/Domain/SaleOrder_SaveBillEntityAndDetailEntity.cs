using System;
using System.Collections.Generic;
using TelriDor;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain
{
    /// <summary>
    /// 销售订单保存单据的Entity
    /// </summary>
    public class SaleOrder_SaveBillEntity
    {
        /// <summary>
        /// 单据编号 保存时无值, 保存单据成功会根据 BillInfo 计算编号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// This flag travels with the MultAType accounting-entry list.
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 机构ID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 负责人ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { get; set; }


        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 到货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 单据号码 如果为空， 保存时系统会自动生成一个单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public TelriDor.Web.Models.BillType BillType { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// 总额(原币)
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总额(本币)
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 账期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明 
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 制单人id
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        public int BillStatus { get; set; }

        /// <summary>
        /// 运输方式
        /// </summary>
        public string WayMode { get; set; }

        /// <summary>
        /// 运单号码
        /// </summary>
        public string WayBillCode { get; set; }

        /// <summary>
        /// 物品件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 承运公司ID
        /// </summary>
        public int CarrierUnitID { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 是否需要提醒 0 FALSE 1 TRUE
        /// </summary>
        public bool CanAlert { get; set; }

        /// <summary>
        /// 提醒类型 1 预计交货日期 2 输入日期 3 直接输入提前天数
        /// </summary>
        public int DelayType { get; set; }

        /// <summary>
        /// 提前天数
        /// </summary>
        public int DelayDay { get; set; }

        /// <summary>
        /// 提醒日期
        /// </summary>
        public string DelayDate { get; set; }
        /// <summary>
        /// 来单据号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 预付款（原币）
        /// </summary>
        public decimal Deposit { get; set; }

        /// <summary>
        /// 预付款（本币）
        /// </summary>
        public decimal NDeposit { get; set; }

        /// <summary>
        /// 币种方案ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }


        /// <summary>
        /// 单据引用次数
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 总金额(原币)
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 总额(本币)
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 校验value
        /// </summary>
        public int CheckIndex { get; set; }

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
        /// 是否全部完成
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 是否全部拨货完成
        /// </summary>
        public bool IsAllotDone { get; set; }

        /// <summary>
        /// 单据对应的会计科目(String), 金额（）,本币（）,项目大类ID（）,项目（），类型CType
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 费用主表付款状态
        /// </summary>
        public FeePayType FeePayType { get; set; }

        /// <summary>
        /// 订单总额（原币）
        /// </summary>
        public decimal? TotalFee { get; set; }

        /// <summary>
        /// 订单总额（本币）
        /// </summary>
        public decimal? NTotalFee { get; set; }

        /// <summary>
        /// 退扣金额(原币)
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 退扣金额(本币)
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 积分会员卡Id
        /// </summary>
        public int VipId { get; set; }

        /// <summary>
        /// 单据明细项
        /// </summary>
        public List<SaleOrderBillDetailEntity> Details { get; set; }
        //----------------------------------自定义项-------------------------------//

        /// <summary>
        /// 自定义项（主表）
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义项（明细项 ）
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 自定义项（费用明细子表 ）
        /// </summary>
        [IgnoreColumnAttribute()]//传JSON至后台数据库会报错
        public List<UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }

        //----------------------------------自定义项-------------------------------//
        /// <summary>
        /// 费用科目
        /// </summary>
        [IgnoreColumnAttribute()]//传JSON至后台数据库会报错
        public List<FeeAccountEntity> FeeAccount { get; set; }

        /// <summary>
        /// 费用子表
        /// </summary>
        [IgnoreColumnAttribute()]//传JSON至后台数据库会报错
        public List<FeeDetailEntity> FeeDetails { get; set; }

        /// <summary>
        /// Unlike the fee lists above it, this property has no IgnoreColumnAttribute.
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// 预收款
        /// </summary>
        public decimal? ndeposit { get; set; }
        /// <summary>
        /// 附件 根据附件表的 FileId 拼接
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 是否电商平台导入的订单
        /// </summary>
        public int IsImport { get; set; }
        /// <summary>
        /// 导入类型：YZ 微盟订单导入单据
        /// </summary>
        public int ImportType { get; set; } = -999;
        /// <summary>
        /// 折扣金额（原币）
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 折扣金额（本币）
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 折扣-服务费用受豁免的折扣金额（原币）
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }
        /// <summary>
        /// 折扣-服务费用受豁免的折扣金额（本币）
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 税金（原币）
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 税金（本币）
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 是否全部引用
        /// </summary>
        public bool IsAllotBillRefer { get; set; }
        /// <summary>
        /// This is the header done flag that pairs with IsBuyOrderRefer below. The load entity
        /// carries both.
        /// </summary>
        public bool IsBuyOrderDone { get; set; }

        //是否开票
        public string DzPrintGuid { get; set; }
        /// <summary>
        /// 是否已被采购订单引用
        /// </summary>
        public bool IsBuyOrderRefer { get; set; }
        /// <summary>
        /// 是否被MRP物料需求计划引用
        /// </summary>
        public bool IsMRPRefer { get; set; }
        /// <summary>
        /// 是否自制任务单已引用
        /// </summary>
        public bool IsSelfMadeTaskRefer { get; set; }
        /// <summary>
        /// 是否委外任务单已引用
        /// </summary>
        public bool IsSubcontractTaskRefer { get; set; }
        /// <summary>
        /// 是否已采购
        /// </summary>
        public bool IsBuyBillRefer { get; set; }

        /// <summary>
        /// 撤单状态
        /// </summary>
        public long IsRequest { get; set; }

    }

    /// <summary>
    /// 销售订单保存单据的子表的Entity
    /// </summary>
    public class SaleOrderBillDetailEntity
    {
        /// <summary>
        /// 行号(临时的行索引)
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号 保存时无值, 保存单据成功会根据 BillInfo 计算编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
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
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品库存计算方法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 产品UserCode
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 产品FullName
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 拨货数量
        /// </summary>
        public decimal AllotQty { get; set; }

        /// <summary>
        /// 单价(原币)
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 单价(本币)
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// total记录数量*单位（（原币））
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 本币
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折扣单价(原币)
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折扣单价(本币)
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 折扣金额(原币)
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 折扣金额(本币)
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 含税单价(原币)
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 含税单价(本币)
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 含税金额(原币)
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 含税金额(本币)
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 税金(原币)
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 税金(本币)
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 换算单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 是否主辅单位运算
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 换算单位数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 换算比率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 换算比率
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 换算单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 换算本币单价
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 换算折扣单价（原币）
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 换算折扣单价（本币）
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 换算含税单价（原币）
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 换算含税单价（本币）
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 辅单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅单位换算比率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅单位换算比率
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// float_链接到单位表
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 辅单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 到货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// 到货数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 辅单位到货数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        /// 到货折扣额（原币）
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }

        /// <summary>
        /// 到货折扣额（本币）
        /// </summary>
        public decimal ReachNDiscountTotal { get; set; }

        /// <summary>
        /// 到货税额（原币）
        /// </summary>
        public decimal ReachTaxTotal { get; set; }

        /// <summary>
        /// 到货税额（本币）
        /// </summary>
        public decimal ReachNTaxTotal { get; set; }

        /// <summary>
        /// 引用数量
        /// </summary>
        public decimal ReferQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        ///批号
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 来单据号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来单据ID
        /// </summary> 
        public int FromBillID { get; set; }

        /// <summary>
        ///请购单的单据号码
        /// </summary>
        public long RequestBillNumberID { get; set; }

        /// <summary>
        /// 请购单的ID
        /// </summary>
        public int RequestBillID { get; set; }

        /// <summary>
        /// 报价单号
        /// </summary>
        public long AskBillNumberID { get; set; }

        /// <summary>
        /// 报价单子单据
        /// </summary>
        public int AskBillID { get; set; }

        /// <summary>
        /// 来单据行号
        /// </summary> 
        public int ItemID { get; set; }

        /// <summary>
        /// 参考原币账面价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 参考本币账面价
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 商品批次
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 赠送
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 价格提取来源
        /// </summary>
        public string PriceSource { get; set; }


        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 商品是否被引用
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }
        /// <summary>
        /// 是否单据完成
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 是否拨货完成
        /// </summary>
        public bool IsAllotDone { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        ///价格提取的价格明细ID
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 价格提取的价格规则ID
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 参考成本单价
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 提醒类型 1 预计交货日期 2 输入日期 3 直接输入提前天数
        /// </summary>
        public int DelayType { get; set; }

        /// <summary>
        /// 提前天数
        /// </summary>
        public int DelayDay { get; set; }

        /// <summary>
        /// 提醒日期
        /// </summary>
        public string DelayDate { get; set; }

        /// <summary>
        /// 是否需要提醒 0 FALSE 1 TRUE
        /// </summary>
        public bool CanAlert { get; set; }

        /// <summary>
        /// BOM类型：1 标准，2 配置组合，3 标配组合,4 原材料与制成品
        /// </summary>
        public int BomType { get; set; } = 1;

        /// <summary>
        /// 促销方案标识
        /// </summary>
        public int IfPromotion { get; set; }

        /// <summary>
        /// 订购量
        /// </summary>
        public decimal? BuyOrderReferQty { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public TelriDor.Web.Models.BillType FromBillType { get; set; }

        /// <summary>
        /// TotalFee and NTotalFee are non-nullable decimals here, but nullable on the load detail.
        /// A null loaded value has to become a number before it is set here.
        /// </summary>
        public int PBUsercodeID { get; set; }

        //订单总额（原币）
        public decimal TotalFee { get; set; }
        //订单总额（本币）
        public decimal NTotalFee { get; set; }
    }
}
