using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain
{
    /// <summary>
    /// 组合业务订单Entity
    /// </summary>
    public class CombinationOrderBillEntity
    {
        #region 表头字段    
        /// <summary>
        ///  单据ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        ///  是否启用多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        ///  往来账户ID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        ///  往来账户全称
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        ///  对方采购公司ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        ///  对方采购公司全称
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        ///  本方采购公司ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        ///  本方采购公司全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        ///  交货明细仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///  交货明细仓库全称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        ///  主负责人ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///  主负责人全称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        ///  日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        ///  交货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        ///  单据编号
        /// </summary>
        public string Billcode { get; set; }

        /// <summary>
        ///  单据类型
        /// </summary>
        public BillType Billtype { get; set; }

        /// <summary>
        ///  制单时间
        /// </summary>
        public string CreateDate { get; set; }

        /// <summary>
        ///  最后修改时间
        /// </summary>
        public string LastUpdateTime { get; set; }
        
        /// <summary>
        ///  商品进货金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        ///  商品进货金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        ///  商品数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        ///  期间
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        ///  备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///  说明
        /// </summary>
        public string Explain { get; set; }
        
        /// <summary>
        ///  制单人ID
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        ///  制单人名称
        /// </summary>
        public string MakerName { get; set; }

        /// <summary>
        ///  修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        ///  折扣额
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        ///  税额
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        ///  单据状态
        /// </summary>
        public int BillStatus { get; set; }
        
        /// <summary>
        ///  运输方式
        /// </summary>
        public string WayMode { get; set; }

        /// <summary>
        ///  运单号
        /// </summary>
        public string WayBillCode { get; set; }

        /// <summary>
        ///  快递件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        ///  包装方式
        /// </summary>
        public string PackWay { get; set; }
        
        /// <summary>
        ///  承运商ID
        /// </summary>
        public int CarrierUnitID { get; set; }
        
        /// <summary>
        ///  是否审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        ///  部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        ///  部门全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        ///  是否催办
        /// </summary>
        public bool CanAlert { get; set; }

        /// <summary>
        ///  交货类型
        /// </summary>
        public string DelayType { get; set; }

        /// <summary>
        ///  交货天数
        /// </summary>
        public int DelayDay { get; set; }

        /// <summary>
        ///  交货日期
        /// </summary>
        public string DelayDate { get; set; }

        /// <summary>
        ///  来源单据ID
        /// </summary>
        public int FromBillNumberID { get; set; }
        
        /// <summary>
        ///  财务已付款
        /// </summary>
        public decimal Deposit { get; set; }

        /// <summary>
        ///  财务已付款
        /// </summary>
        public decimal NDeposit { get; set; }

        /// <summary>
        ///  币别ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        ///  币别全称
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        ///  税率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        ///  BillCodePreHandle传预确定流水号
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        ///  代办商ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        ///  代办商全称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        ///  非商品銷售金額
        /// </summary>
        public decimal TotalinMoney { get; set; }

        /// <summary>
        ///  非商品銷售金額
        /// </summary>
        public decimal NTotalinMoney { get; set; }

        /// <summary>
        /// 多账户对象集合
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 物流公司账号
        /// </summary>
        public int VipId { get; set; }
        
        /// <summary>
        /// 是否终止关闭
        /// </summary>
        public bool IsStop { get; set; }        

        /// <summary>
        /// 被商流参照
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }

        /// <summary>
        /// 被资金参照
        /// </summary>
        public bool IsMoneyBillRefer { get; set; }

        /// <summary>
        /// 是否关闭
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 加密索引
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 明细单据列表合并
        /// </summary>
        public List<CombinationOrderBillDetailCombineEntity> DetailsCombination { get; set; }

        /// <summary>
        /// 明细单据列表
        /// </summary>
        public List<CombinationOrderBillDetailEntity> Details { get; set; }

        /// <summary>
        ///  单据自定义内容
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        ///  单据自定义内容
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }


        /// <summary>
        ///  是否跳过更新虚拟库存
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        #endregion

    }

    /// <summary>
    /// 组合业务订单明细Entity
    /// </summary>
    public class CombinationOrderBillDetailCombineEntity
    {
        #region 明细信息
        /// <summary>
        /// 对应在实体列表中的序号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        ///  单据ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        ///  PID
        /// </summary>
        public int PID { get; set; }        

        /// <summary>
        ///  成本核算方法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        ///  商品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///  商品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 交货数量
        /// </summary>
        public decimal ReachQty { get; set; }
        
        /// <summary>
        ///  备注
        /// </summary>
        public string Remarks { get; set; }
        
        /// <summary>
        ///  ID
        /// </summary>
        public int ID { get; set; }        

        /// <summary>
        ///  可用量是否反确认需进行判断
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        ///  提道货通知单发布，通知单商品有多个同个商品
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        ///  已计到货数量
        /// </summary>
        public decimal PassQty { get; set; }

        /// <summary>
        ///  仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///  仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        ///  红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///  主负责人
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///  提货通知单号
        /// </summary>
        public int FromBillNumberID { get; set; }
        
        /// <summary>
        ///  提货通知单明细编号
        /// </summary>
        public int FromBillID { get; set; }
        
        /// <summary>
        ///  已到货价税合计
        /// </summary>
        public decimal ReachTotal { get; set; }

        /// <summary>
        ///  已到货税额
        /// </summary>
        public decimal ReachTaxTotal { get; set; }
        
        /// <summary>
        ///  通知单号
        /// </summary>
        public int RequestBillNumberID { get; set; }

        /// <summary>
        ///  通知单明细编号
        /// </summary>
        public int RequestBillID { get; set; }

        /// <summary>
        ///  提货单号
        /// </summary>
        public int AskBillNumberID { get; set; }

        /// <summary>
        ///  提货单明细编号
        /// </summary>
        public int AskBillID { get; set; }

        /// <summary>
        ///  UID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        ///  数量
        /// </summary>
        public decimal Qty { get; set; }
        #region 基本价格系统
        /// <summary>
        ///  价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        ///  本位币价格
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        ///  实际单价
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///  本位币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        ///  折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        ///  折扣额
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        ///  本位币折扣额
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        ///  折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        ///  本位币折扣额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        ///  税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        ///  单位价税合计
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        ///  本位币单位价税合计
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        ///  货款合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        ///  本位币货款合计
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        ///  税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        ///  本位币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }
        #endregion
        #region 换算系统

        /// <summary>
        ///  主单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        ///  主单位
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 是否基准单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        ///  主计量件数
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        ///  换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        ///  换算率描述
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        ///  主计量价格
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        ///  本位币主计量价格
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        ///  主计量折扣额
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        ///  本位币主计量折扣额
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        ///  主计量单位价税合计
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        ///  本位币主计量单位价税合计
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        #region 辅单位
        /// <summary>
        ///  浮动单位
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        ///  浮动换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///  浮动换算率描述
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        ///  浮动单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        ///  辅单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        #endregion
        #endregion
        /// <summary>
        ///  商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///  商品名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        ///  商品类别ID
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        ///  商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        ///  成本次序
        /// </summary>
        public int GoodsCostOrder { get; set; }
        #region 系统
        /// <summary>
        ///  是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        ///  参照数量
        /// </summary>
        public decimal ReferQty { get; set; }

        /// <summary>
        ///  明细项终止关闭
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        ///用于标识 是被商流参照
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }

        /// <summary>
        /// 是否参照完
        /// </summary>
        public bool IsDone { get; set; }
        
        #endregion
        /// <summary>
        ///  货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        ///  货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        
        /// <summary>
        ///  价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        ///  序号
        /// </summary>
        public int ShowOrder { get; set; }

        #region 扩展字段
        /// <summary>
        ///  0、2016R6后，保存组合单Json，结算中心根据组合单Json拆分成多个单据保存
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        ///  0、2016R6后保存，组合单明细来源组合单明细索引，有特别解释的不在拆单时携带  
        /// </summary>
        public string FromCombineIndex { get; set; }

        /// <summary>
        ///  0、2016R8新增扩展字段，提供单据行交货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        ///  0、单据价格ID,用于反确认恢复价格,识别答复单明细放入
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        ///  0、单据价格规则ID,用于反确认恢复价格,识别答复单规则放入
        /// </summary>
        public int PriceRuleID { get; set; }
        
        #endregion
        #endregion
    }

    /// <summary>
    /// 组合业务订单明细Entity
    /// </summary>
    public class CombinationOrderBillDetailEntity
    {
        #region 明细信息
        /// <summary>
        /// 对应在实体列表中的序号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        ///  单据ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        ///  PID
        /// </summary>
        public int PID { get; set; }        

        /// <summary>
        ///  成本核算方法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        ///  商品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        ///  商品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 交货数量
        /// </summary>
        public decimal ReachQty { get; set; }

        #region 交货辅单位
        /// <summary>
        /// 交货辅单位数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }

        /// <summary>
        ///  已到货价税合计
        /// </summary>
        public decimal ReachDiscountTotal { get; set; }

        /// <summary>
        ///  本位币已到货价税合计
        /// </summary>
        public decimal ReachNDiscountTotal { get; set; }

        /// <summary>
        ///  已到货税额
        /// </summary>
        public decimal ReachTaxTotal { get; set; }

        /// <summary>
        ///  本位币已到货税额
        /// </summary>
        public decimal ReachNTaxTotal { get; set; }
        #endregion

        /// <summary>
        ///  备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        ///  ID
        /// </summary>
        public int ID { get; set; }
        
        /// <summary>
        ///  单据类型
        /// </summary>
        public BillType BillType { get; set; }
         
        /// <summary>
        ///  仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        ///  仓库名称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        ///  主负责人
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        ///  交货单号
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        ///  交货明细编号
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        ///  FromBillType
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        ///  通知单号
        /// </summary>
        public int RequestBillNumberID { get; set; }

        /// <summary>
        ///  通知单明细编号
        /// </summary>
        public int RequestBillID { get; set; }

        /// <summary>
        ///  提货单号
        /// </summary>
        public int AskBillNumberID { get; set; }

        /// <summary>
        ///  提货单明细编号
        /// </summary>
        public int AskBillID { get; set; }

        /// <summary>
        ///  UID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        ///  计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        ///  数量
        /// </summary>
        public decimal Qty { get; set; }
        #region 基本价格系统
        /// <summary>
        ///  价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        ///  本位币价格
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        ///  实际单价
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        ///  本位币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        ///  折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        ///  折扣额
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        ///  本位币折扣额
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        ///  折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        ///  本位币折扣额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        ///  税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        ///  单位价税合计
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        ///  本位币单位价税合计
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        ///  货款合计
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        ///  本位币货款合计
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        ///  税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        ///  本位币税额
        /// </summary>
        public decimal NTaxMoney { get; set; }
        #endregion
        #region 换算系统

        /// <summary>
        ///  主单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        ///  主单位
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 是否基准单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        ///  主计量件数
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        ///  换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        ///  换算率描述
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        ///  主计量价格
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        ///  本位币主计量价格
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        ///  主计量折扣额
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        ///  本位币主计量折扣额
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        ///  主计量单位价税合计
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        ///  本位币主计量单位价税合计
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        #region 辅单位
        /// <summary>
        ///  浮动单位
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        ///  浮动换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        ///  浮动换算率描述
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        ///  浮动单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        ///  辅单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        #endregion
        #endregion
        /// <summary>
        ///  商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        ///  商品名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        ///  商品类别ID
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        ///  商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        ///  成本次序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        ///  GoodsNumber
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        ///  ProduceDate
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        ///  ValidDate
        /// </summary>
        public string ValidDate { get; set; }
        #region 系统
        /// <summary>
        ///  是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        ///  参照数量
        /// </summary>
        public decimal ReferQty { get; set; }

        /// <summary>
        ///  货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        ///  货位名称
        /// </summary>
        public string CargoFullName { get; set; }
        
        /// <summary>
        ///  价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        ///  序号
        /// </summary>
        public int ShowOrder { get; set; }

        #region 扩展字段
        /// <summary>
        ///  0、2016R6后，保存组合单Json，结算中心根据组合单Json拆分成多个单据保存
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        ///  0、2016R6后保存，组合单明细来源组合单明细索引，有特别解释的不在拆单时携带  
        /// </summary>
        public string FromCombineIndex { get; set; }


        /// <summary>
        ///  0、2016R8增加，提供订单拆分时判断是否一个明细是否拆分出不同承运商的明细
        /// </summary>
        public int FromCombinePID { get; set; }

        /// <summary>
        ///  0、红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///  锁定项数
        /// </summary>
        public decimal LockNumber { get; set; }

        /// <summary>
        /// 明细项终止关闭
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        ///用于标识 是被商流参照
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }

        /// <summary>
        /// 是否参照完
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        ///  0、2016R8新增扩展字段，提供单据行交货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        ///  0、单据价格ID,用于反确认恢复价格,识别答复单明细放入
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        ///  0、单据价格规则ID,用于反确认恢复价格,识别答复单规则放入
        /// </summary>
        public int PriceRuleID { get; set; }
        
        #endregion
        #endregion
        #endregion
    }
}
