using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    /// <summary>
    /// 采购订货单实体类
    /// </summary>
    public class BuyBillEntity
    {   
        /// <summary>
        /// 订单号		
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 有无改动整单重审
        /// </summary>
        public bool IsAllModify { get; set; }
        /// <summary>
        /// 单据日期		
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编号		
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型		
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 是否多账户		
        /// </summary>
        public bool IfMulAccount { get; set; }
        /// <summary>
        /// 往来账户ID		
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 往来单位ID		
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 交易单位ID		
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 职员ID		
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 劳报销用采购单注销 取职员名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 进项管理类ID		
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 内部部门ID		
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 劳报销业务来源用 不保存
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 仓库ID		
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 币种ID		
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 汇率(与本币比)		
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 制单人		
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 劳报销-采购订货单重审用，不保存
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修订者		
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 过账人		
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 制单时间		
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改时间		
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间		
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账时间		
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 本位币金额		
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 外币金额		
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 整单优惠金额		
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 外币整单优惠金额		
        /// </summary>
        public decimal NDiscountMoney { get; set; }
        /// <summary>
        /// 本位币服务折扣金额		
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }
        /// <summary>
        /// 外币服务折扣金额		
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }
        /// <summary>
        /// 本位币税额		
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 外币税额		
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 实际入账应付款本位币金额		
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 实际入账应付款外币金额		
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 本位币初始完成金额 采购订货单统计表已完成金额显示调用存储过程
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 外币金额初始完成金额		
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 本位币完成金额 采购订货单统计表已完成金额显示
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 外币完成金额		
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 本位币优惠金额		
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 外币优惠金额		
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 核销对方单据ID		
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 核销方式		
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 核销金额(本位币)		
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 核销金额(外币)		
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 总数量		
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 整单折扣		
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 整单税率		
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 账期		
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 整单备注		
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 摘要		
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 劳报销-过账处理位置 （1审核后 2过账后） 登记 2018/10/31更改为红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿箱中状态		
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核状态(-2 保存 -1 提交 0保存修改 1审核 2强制审核)		
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 关联单据红冲批号		
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否期初单据		
        /// </summary>
        public bool IfYearBill { get; set; }
        /// <summary>
        /// 是否期初录入		
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 是否关闭		
        /// </summary>
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// 收款情况(0未收款 1部分收款 2全部付款)		
        /// </summary>
        public int SettleStyle { get; set; }
        /// <summary>
        /// 收款状态(0未核销 1部分核销 2全部核销)		
        /// </summary>
        public int SettleState { get; set; }
        /// <summary>
        /// 含税单价小数点位数(客户端显示用)		
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 预警天数 改成复用为到货天数，用于计算到货日期
        /// </summary>
        public int AlertDay { get; set; }
        /// <summary>
        /// 是否由发票引用产生(0不引用 1已引用金额, 2已引用数量, 3已全引)		
        /// </summary>
		public int IsInvoiceRefer { get; set; }
        /// <summary>
        /// 核销发票(本位币合计)		
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 核销发票(外币合计)		
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 引用自订单编号		
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 引用自订单类型		
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 是否借出		
        /// </summary>
        public bool IsLend { get; set; }
        /// <summary>
        /// 劳报销不保存此字段
        /// </summary>
        public bool IsFromPos { get; set; }
        /// <summary>
        /// 劳报销有此字段不保存 判断是否允许保存相同单据
        /// </summary>
        public bool BatchAutoBill { get; set; }
        /// <summary>
        /// 多账户类型		
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 账户类型（ 148：保险 ; 149：劳务费; 150：不合格原料返回;）		
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 运单号		
        /// </summary>
        public string WayBillcode { get; set; }
        /// <summary>
        /// 物流件数		
        /// </summary>
        public string ArticlesNumber { get; set; }
        /// <summary>
        /// 包装方式		
        /// </summary>
        public string PackWay { get; set; }
        /// <summary>
        /// 物流单位ID		
        /// </summary>
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 发货地址		
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// 允许整单核销(0不允许核销 1 允许核销)		
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期		
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 有无改动整单重审（前端传2 默认重审 前端传1让前端报错-1。劳报销用，采购订货单走引入引出时会调用重审）		
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 劳报销-需要返回的值（行索引号)
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 本位币合计费用		
        /// </summary>
        public decimal? TotalFee { get; set; }
        /// <summary>
        /// 外币合计费用		
        /// </summary>
        public decimal? NTotalFee { get; set; }
        /// <summary>
        /// 本位币费用金额		
        /// </summary>
        public decimal? FeeTotalInMoney { get; set; }
        /// <summary>
        /// 外币费用金额		
        /// </summary>
        public decimal? NFeeTotalInMoney { get; set; }
        /// <summary>
        /// 采购订货单用，不保存
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }            
        /// <summary>
        /// 采购订货单用，不保存（费用账户）
        /// </summary>
        public List<FeeAccountEntity> FeeAccount { get; set; }
        /// <summary>
        /// 详细列表		
        /// </summary>
        public List<BuyBillEntityDetail> Details { get; set; } 
         /// <summary>
         /// 劳报销-费用明细
         /// </summary>
        public List<TelriDor.Web.BillPublicService.FeeAccount.FeeDetailEntity> FeeDetails { get; set; }
        /// <summary>
        /// 采购订货单自定义索引项		
        /// </summary>
        public TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; } 
        /// <summary>
        /// 采购订货单自定义详细项		
        /// </summary>
        public List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 采购订货单自定义费用账户		
        /// </summary>
        public List<TelriDor.Web.BillPublicService.UserDefine.Entity.UserDefineFeeAccountEntity> UserDefineFeeAccount { get; set; }            
        /// <summary>
        /// 是否跳过审核后的业务单据生成FOX：false
        /// </summary>
        public  bool IfSkipSave { get; set;} = false;     
        /// <summary>
        ///  导入类型FOX：-999 直接导入
        /// </summary>
        public  int ImportType { get; set;} = -999;      
        /// <summary>
        /// 是否为导入单据FOX：0 不是导入						
        /// </summary>
        public  int IsImport { get; set;} = 0;      
        /// <summary>
        /// 当修改的单据已审核后是否强制重审FOX：false
        /// </summary>
        public  bool IsCruxDataModify { get; set;} = false;      
        /// <summary>
        /// 保存单据后是否跳过重审FOX：false
        /// </summary>
        public  bool IfSkipAudit { get; set;} = false;   
        /// <summary>
        /// 文件附件
        /// </summary>
        public string FileIDList { get; set; }
    }
    /// <summary>
    /// 采购订货单实体类详细表
    /// </summary>
    public class BuyBillEntityDetail
    {
        /// <summary>
        /// 行索引（用于doNew方法中）
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 订单号		
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 商品ID 
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成本计价缓存 计价方式改为批次先进先出后，恢复为商品档案中选取的类别 此缓存用于供应链计算单据成本价用
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品顺序码		
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 品名 采购订货单中未获取
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 详细备注		
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 团队号		
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 销售订货单ID		
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 销售订货单类型		
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 录入的进货价 用于计算业务成本时用该方式计算的业务成本=进货价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 商品成本优先级 互联互通实现商品成本单价取值功能
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 退货数量（用于计算进销差价和入库批次数量）		
        /// </summary>
        public decimal BackQty { get; set; }
        /// <summary>
        /// 退货副数量（用于计算进销差价和入库批次数量）		
        /// </summary>
        public decimal BackFloatQty { get; set; }
        /// <summary>
        /// 商品条码信息		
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
        /// 初始化的已完成数量		
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        /// <summary>
        /// 本位币初始化的完成金额		
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 外币初始化的完成金额		
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 实收数量		
        /// </summary>
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// 本位币实例金额		
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 外币金额		
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 计价后的成本价		
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否自动录入成本价		
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 商品所在库区ID		
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 仓库ID		
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 引用于来源单编码		
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 引用自原单行索引		
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 引用来源单据类型		
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 引用自录入未成单商品
        /// </summary>
        public int FromFailBillID { get; set; }
        /// <summary>
        /// 基本单位		
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 主数量		
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 本位币本币单价		
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 外币单价		
        /// </summary>
        public decimal NPrice { get; set; }
        /// <summary>
        /// 本位币合计		
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 外币合计		
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 折扣		
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 本位币折扣价		
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 外币折扣价		
        /// </summary>
        public decimal NDiscountPrice { get; set; }
        /// <summary>
        /// 本位币折扣额		
        /// </summary>
        public decimal DiscountTotal { get; set; }
        /// <summary>
        /// 外币折扣额		
        /// </summary>
        public decimal NDiscountTotal { get; set; }
        /// <summary>
        /// 税率		
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 本位币含税单价		
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 外币含税单价		
        /// </summary>
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 本位币含税金额		
        /// </summary>
        public decimal TaxTotal { get; set; }
        /// <summary>
        /// 外币含税额		
        /// </summary>
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 本位币税额		
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 外币税额		
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 计量单位		
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 是否为基本单位		
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 计量数量		
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 计量单位换算率		
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 计量单位换算字串		
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 本位币计量单价		
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 外币计量单价		
        /// </summary>
        public decimal NMPrice { get; set; }
        /// <summary>
        /// 本位币计量折扣价		
        /// </summary>
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// 外币计量折扣价		
        /// </summary>
        public decimal NMDiscountPrice { get; set; }
        /// <summary>
        /// 本位币计量含税单价		
        /// </summary>
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// 外币计量含税单价		
        /// </summary>
        public decimal NMTaxPrice { get; set; }
        /// <summary>
        /// 辅单位		
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅单位换算率		
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅单位换算字符串		
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 辅单位名称		
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 辅数量		
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 物流运输类别ID		
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 项目ID		
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 已引发票数量		
        /// </summary>
        public decimal InvoiceQty { get; set; }
        /// <summary>
        /// 本位币引用发票金额		
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 外币引用发票金额		
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否为赠品		
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 详细添加顺序 排序
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 确认报价时已完成的数量		
        /// </summary>
        public decimal InFlowQty { get; set; }
        /// <summary>
        /// 退货数量(不含退补)		
        /// </summary>
        public decimal InFactQty { get; set; }
        /// <summary>
        /// 草稿箱中状态		
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否期初物资		
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 引用红冲(0未引用红冲 >1 引用批号 与整单批号一样) ，没实际批号和批号红冲区分都用这个字段 更改为是否是红冲原因 ：0否 1是
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 价格来源		
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 引用于需求单订单编号		
        /// </summary>
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// 引用于需求单行索引		
        /// </summary>
        public int AskBillID { get; set; }
        /// <summary>
        /// 引用于保内借出商品订单编号		
        /// </summary>
        public long LendBillNumberID { get; set; }
        /// <summary>
        /// 引用于保内借出商品行索引		
        /// </summary>
        public int LendBillID { get; set; }
        /// <summary>
        /// 序列号		
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否为服务		
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 备注1		
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2		
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 本位币费用金额合计		
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 外币费用金额合计		
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 本位币物流费		
        /// </summary>
        public decimal ShareFee { get; set; }
        /// <summary>
        /// 外币物流费		
        /// </summary>
        public decimal NShareFee { get; set; }
        /// <summary>
        /// 分摊本位币费用价		
        /// </summary>
        public decimal SumSharedPrice { get; set; }
        /// <summary>
        /// 分摊本位币费用金额		
        /// </summary>
        public decimal SumSharedTotal { get; set; }
        /// <summary>
        /// 分摊外币费用价		
        /// </summary>
        public decimal NSumSharedPrice { get; set; }
        /// <summary>
        /// 分摊外币费用金额		
        /// </summary>
        public decimal NSumSharedTotal { get; set; }
        /// <summary>
        /// 采购/进销存计价用，引用库存.BUYBILL时需要取采购额外用户ID
        /// </summary>
        public int PBUsercodeID { get; set; }
        /// <summary>
        /// 采购订货单中未获取
        /// </summary>
        public long OrderBillNumberID { get; set; }=-1; 
        /// <summary>
        ///  采购订货单中未获取
        /// </summary>
        public int OrderBillID { get; set; } =-1 ;      
    }
}
