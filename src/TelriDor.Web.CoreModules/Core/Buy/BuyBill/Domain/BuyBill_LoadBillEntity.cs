using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    /// <summary>
    /// 采购订货单LoadBill实体类
    /// </summary>
    public class BuyBill_LoadBillEntity: BuyModules_IndexBaseModel
    {
        #region 列表字段
             
        /// <summary>
        /// 进项管理类		
        /// </summary>
        public int KInID { get; set; }        
        /// <summary>
        /// 过账人		
        /// </summary>
        public int Poster { get; set; }                   
        /// <summary>
        /// 有无附件		
        /// </summary>
        public int WithFile { get; set; }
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
        public int IfAudit { get; set; }
        /// <summary>
        /// 关联单据红冲批号		
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 是否期初单据		
        /// </summary>
        public bool IfYearBill { get; set; }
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
        public Nullable<int> AlertDay { get; set; }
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
        /// 引用自订单单据编号
        /// </summary>
        public string FromBillCode { get; set; }
        /// <summary>
        /// 是否借出		
        /// </summary>
        public bool IsLend { get; set; }
        /// <summary>
        /// 劳报销不保存此字段
        /// </summary>
        public bool IsFromPos { get; set; }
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
        /// 物流公司		
        /// </summary>
        public string CarrierunitFullname { get; set; }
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
        /// 行索引
        /// </summary>
        public int CheckIndex { get; set; }              
        /// <summary>
        /// 进项管理类名称
        /// </summary>
        public string KInFullName { get; set; }      
        /// <summary>
        /// 账户类型
        /// </summary>
        public string ArapacidName { get; set; }
        /// <summary>
        /// 过账人
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }               
        /// <summary>
        /// 未核销本位币金额		
        /// </summary>
        public decimal ARTotal { get; set; }
        /// <summary>
        /// 未核销外币金额		
        /// </summary>
        public decimal APTotal { get; set; }
        /// <summary>
        /// 预收本位币额
        /// </summary>
        public decimal PreARTotal { get; set; }
        /// <summary>
        /// 预付本位币额
        /// </summary>
        public decimal PreAPTotal { get; set; }
        /// <summary>
        /// 往来单位本位币余额		
        /// </summary>
        public decimal ArapBalance { get; set; }        
        /// <summary>
        /// 优惠后成交金额		
        /// </summary>
        public decimal afterpreference { get; set; }            

        /// <summary>
        /// 多账户详细
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 单据索引操作状态
        /// </summary>
        public ModifyAuditBillIndexState BillIndexState { get; set; }              
        /// <summary>
        /// 详细列表		
        /// </summary>
        public List<BuyBill_LoadBill_DetailEntity> Details { get; set; }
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
        public decimal? NFeeTotalInMoney { get; set;}
        /// <summary>
        /// 本位币物流费
        /// </summary>
        public decimal? ShareFee { get; set; }
        /// <summary>
        /// 外币物流费
        /// </summary>
        public decimal? NShareFee { get; set; }
        #endregion

        #region 按钮传入其他参数
        /// <summary>
        ///  单据金额是否保留小数位数FOX：前端传空
        /// </summary>
        public  int ImportType { get; set;} = -999;      
        /// <summary>
        /// LoadBill指示是否为加载单据FOX：false
        /// </summary>
        public bool IfLoadBill { get; set; } 
        /// <summary>
        /// 费用账户
        /// </summary>
        public List<FeeAccountEntity> FeeAccount{ get; set; }
        /// <summary>
        /// 劳报销-费用明细
        /// </summary>
        public List<TelriDor.Web.BillPublicService.FeeAccount.FeeDetailEntity> FeeDetails { get; set; }
        #endregion
    }
    /// <summary>
    /// 采购订货单详细实体类
    /// </summary>
    public class BuyBill_LoadBill_DetailEntity : BuyModules_DetailsBaseModel
    {
        #region 列表字段
        /// <summary>
        /// 未完成数量
        /// </summary>
        public decimal NoCompleteQty { get; set; }
        /// <summary>
        /// 团队号		
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 销售订货单ID		
        /// </summary>
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// 来源销售订货单ID
        /// </summary>
        public int OrderBillID { get; set; }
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
        /// 引用于来源单编码		
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 引用自逗选采购订单行索引
        /// </summary>
        public int FromFailBillID { get; set; }
        /// <summary>
        /// 引用自原单行索引		
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 引用来源单据类型		
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 行关联单据条码
        /// </summary>
        public string FromBillCode { get; set; }        
        /// <summary>
        /// 行关联业务管理类		
        /// </summary>
        public string RelationBillNumberID { get; set; }
        /// <summary>
        /// 行关联单据类型		
        /// </summary>
        public string RelationBillType { get; set; }
      
        /// <summary>
        /// 本位币物流费
        /// </summary>
        public decimal ShareFee { get; set; }        
      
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
        /// 引用红冲(0未引用红冲 >1 引用批号 与整单批号一样) ，没实际批号和批号红冲区分都用这个字段 更改为是否是红冲原因 ：0否 1是
        /// </summary>
        public int RedWord { get; set; }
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
        /// 保质期		
        /// </summary>
        public string HasSerial { get; set; }
       
        /// <summary>
        /// 单据详细操作状态
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }                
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
        /// 0手动 1基于BOM 2 整套 订货单为外驻没有这个字段
        /// </summary>
        public decimal MakeOutMode { get; set; }
        /// <summary>
        /// 是否含进销项发票 0为否 1为是
        /// </summary>
        public decimal IfInvoice { get; set; }
        /// <summary>
        /// 商品所属商品档案类别是否为原材料 只读
        /// </summary>
        public bool IsMrp { get; set; }
       
        #endregion
    }
}
