using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Buy.AskBill.Domain;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain
{
    /// <summary>
    /// 返回值
    /// </summary>
    public class BuyBackBillOutputEntity : TelriDor.Web.Models.Bill.BuyModules.BuyModules_IndexBaseModel
    {
        ///<summary>
        ///KInID
        ///</summary>

        public Int32 KInID { get; set; }
        ///<summary>
        ///ID
        ///</summary>

        public Int32 KOutID { get; set; }

        ///<summary>
        ///经办人
        ///</summary>
        public Int32 Poster { get; set; }


        ///<summary>
        ///对账时间
        ///</summary>
        public DateTime CheckTime { get; set; }

        ///<summary>
        ///过账时间
        ///</summary>
        public DateTime Posttime { get; set; }

        ///<summary>
        ///总金额
        ///</summary>

        public Decimal TotalMoney { get; set; }

        ///<summary>
        ///本位币总金额
        ///</summary>

        public Decimal NTotalMoney { get; set; }

        ///<summary>
        ///折扣金额
        ///</summary>

        public Decimal DiscountMoney { get; set; }

        ///<summary>
        ///本位币折扣金额
        ///</summary>

        public Decimal NDiscountMoney { get; set; }

        ///<summary>
        ///服务折扣金额
        ///</summary>

        public Decimal ServiceDiscountMoney { get; set; }

        ///<summary>
        ///本位币服务折扣金额
        ///</summary>

        public Decimal NServiceDiscountMoney { get; set; }

        ///<summary>
        ///价税合计金额
        ///</summary>

        public Decimal TaxMoney { get; set; }

        ///<summary>
        ///本位币价税合计
        ///</summary>

        public Decimal NTaxMoney { get; set; }


        ///<summary>
        ///实际入库金额
        ///</summary>

        public Decimal TotalInMoney { get; set; }

        ///<summary>
        ///本位币实际入库金额
        ///</summary>

        public Decimal NTotalInMoney { get; set; }

        ///<summary>
        ///初始化完成总额
        ///</summary>

        public Decimal IniCompleteTotal { get; set; }

        ///<summary>
        ///初始化未完成总额
        ///</summary>

        public Decimal IniNCompleteTotal { get; set; }

        ///<summary>
        ///完成总额
        ///</summary>

        public Decimal CompleteTotal { get; set; }

        ///<summary>
        ///未完成总额
        ///</summary>

        public Decimal NCompleteTotal { get; set; }

        ///<summary>
        ///优惠金额
        ///</summary>

        public Decimal PreferenceMoney { get; set; }

        ///<summary>
        ///本位币优惠金额
        ///</summary>

        public Decimal NPreferenceMoney { get; set; }

        ///<summary>
        ///冲减往来单位BID
        ///</summary>
        public Int32 ChargeOffBID { get; set; }

        ///<summary>
        ///往来科目指向类型
        ///</summary>
        public Int32 ChargeOffType { get; set; }

        ///<summary>
        ///冲减金额
        ///</summary>
        public Decimal ChargeOffTotal { get; set; }

        ///<summary>
        ///本位币冲减金额
        ///</summary>
        public Decimal NChargeOffTotal { get; set; }

        ///<summary>
        ///总数量
        ///</summary>

        public Decimal TotalQty { get; set; }

        ///<summary>
        ///折扣
        ///</summary>

        public Decimal Discount { get; set; }

        ///<summary>
        ///税额合计
        ///</summary>

        public Decimal Tax { get; set; }

        ///<summary>
        ///期初单据:时期
        ///</summary>

        public Int32 Period { get; set; }

        ///<summary>
        ///说明
        ///</summary>

        public String Explain { get; set; }

        ///<summary>
        ///备注
        ///</summary>

        public String Comment { get; set; }

        ///<summary>
        ///红冲原因
        ///</summary>

        public String RedReason { get; set; }

        ///<summary>
        ///草稿状态
        ///</summary>

        public Boolean Draft { get; set; }

        ///<summary>
        ///审核状态
        ///</summary>

        public Int32 IfAudit { get; set; }

        ///<summary>
        ///红蓝冲
        ///</summary>

        public Int32 RedWord { get; set; }


        ///<summary>
        ///年结单据
        ///</summary>

        public Boolean IfYearBill { get; set; }

        ///<summary>
        ///期初单据
        ///</summary>

        public Boolean IsIni { get; set; }

        ///<summary>
        ///暂估单据
        ///</summary>

        public Boolean IfStopMoney { get; set; }

        ///<summary>
        ///结算方式
        ///</summary>

        public String SettleStyle { get; set; }

        ///<summary>
        ///结算状态
        ///</summary>

        public String SettleState { get; set; }

        ///<summary>
        ///价格使用编号
        ///</summary>
        public String PrePriceNum { get; set; }

        /// <summary>
        /// 提醒天数
        /// </summary>
        public int? AlertDay { get; set; }

        ///<summary>
        ///合同账单标志，实际上已经没有什么作用，因为合同管理模块已经去掉，先保留。
        ///</summary>

        public Int32 IsInvoiceRefer { get; set; }

        ///<summary>
        ///合同账款
        ///</summary>

        public Decimal InvoiceMoney { get; set; }

        ///<summary>
        ///本位币合同账款
        ///</summary>

        public Decimal NInvoiceMoney { get; set; }

        ///<summary>
        ///原始单据编号
        ///</summary>
        public Int32 FromBillNumberID { get; set; }

        ///<summary>
        ///原始单据类型
        ///</summary>
        public Int32 FromBillType { get; set; }

        ///<summary>
        ///欠发单据
        ///</summary>

        public Boolean IsLend { get; set; }

        ///<summary>
        ///来自POS销售
        ///</summary>
        public Boolean IsFromPos { get; set; }

        /// <summary>
        /// 单据导入类型
        /// </summary>
        public Int32 ImportType { get; set; }

        #region 多账目信息
        ///<summary>
        ///多账目ID
        ///</summary>
        public Int32 ATID { get; set; }

        ///<summary>
        ///往来单位ID
        ///</summary>
        public Int32 ARAPACID { get; set; }

        ///<summary>
        ///运单号  
        ///</summary>
        public string WayBillcode { get; set; }

        ///<summary>
        ///包裹数
        ///</summary>
        public string ArticlesNumber { get; set; }

        ///<summary>
        ///包装方式
        ///</summary>
        public string PackWay { get; set; }

        ///<summary>
        ///物流公司ID
        ///</summary>
        public Int32 CarrierUnitID { get; set; }
        /// <summary>
        /// 物流公司名称
        /// </summary>
        public string CarrierunitFullname { get; set; }
        /// <summary>
        /// 指定送货库房ID
        /// </summary>
        public string DeliveryAddress { get; set; }
        #endregion

        /// <summary>
        /// 核销状态
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销时间
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 累计应收/付
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 累积应付/收
        /// </summary>
        public decimal APTotal { get; set; }
        /// <summary>
        /// 预计待收/付
        /// </summary>
        public decimal PreARTotal { get; set; }
        /// <summary>
        /// 出库库房名称
        /// </summary>
        public String KOutFullName { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public String FullName { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public String ArapacidName { get; set; }

        /// <summary>
        /// 经手人名称
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 预计待付
        /// </summary>
        public decimal PreAPTotal { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        public int CheckIndex { get; set; }



        #region 子表

        /// <summary>
        /// 采购退货单--明细
        /// </summary>
        public List<BuyBackBillDetailOutputEntity> Details { get; set; }

        /// <summary>
        /// 多账目
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        #endregion
    }
    /// <summary>
    /// 返回值
    /// </summary>
    public class BuyBackBillDetailOutputEntity : TelriDor.Web.Models.Bill.BuyModules.BuyModules_DetailsBaseDto
    {
        /// <summary>
        /// 组合商品序号
        /// </summary>
        public int TeamNo { get; set; }
        ///<summary>
        ///ID
        ///</summary>
        public Int32 ID { get; set; }

        ///<summary>
        ///原始单据ID
        ///</summary>
        public Int32 OldBillID { get; set; }

        ///<summary>
        ///原始单据编号
        ///</summary>
        public Int32 OldBillNumberID { get; set; }

        ///<summary>
        ///原始单据类型
        ///</summary>
        public Int32 OldBillType { get; set; }

        ///<summary>
        ///成本价格录入
        ///</summary>
        public Decimal InputCostPrice { get; set; }

        ///<summary>
        ///商品明细成本排序
        ///</summary>

        public Int32 GoodsCostOrder { get; set; }

        ///<summary>
        ///单据红冲标志
        ///</summary>

        public String RedWord { get; set; }

        /// <summary>
        /// 商品编号（已查询显示、无存储）
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }


        ///<summary>
        ///成本价格
        ///</summary>
        public Decimal GoodsCostPrice { get; set; }

        ///<summary>
        ///是否存在成本价格录入价格
        ///</summary>

        public Boolean IsInputCostPrice { get; set; }

        ///<summary>
        ///初始化完成数量
        ///</summary>

        public Decimal IniCompleteQTY { get; set; }

        ///<summary>
        ///初始化完成金额
        ///</summary>

        public Decimal IniCompleteTotal { get; set; }

        ///<summary>
        ///初始化未完成金额
        ///</summary>

        public Decimal IniNCompleteTotal { get; set; }

        ///<summary>
        ///完成数量
        ///</summary>

        public Decimal CompleteQTY { get; set; }

        ///<summary>
        ///完成金额
        ///</summary>

        public Decimal CompleteTotal { get; set; }

        ///<summary>
        ///未完成金额
        ///</summary>

        public Decimal NCompleteTotal { get; set; }

        ///<summary>
        ///成本价
        ///</summary>

        public Decimal CostPrice { get; set; }

        ///<summary>
        ///合同账单数量
        ///</summary>

        public Decimal InvoiceQty { get; set; }

        ///<summary>
        ///合同账单浮动单位数量
        ///</summary>

        public Decimal InvoiceFloatQty { get; set; }

        ///<summary>
        ///合同账款金额
        ///</summary>

        public Decimal InvoiceMoney { get; set; }

        ///<summary>
        ///本位币合同账款金额
        ///</summary>

        public Decimal NInvoiceMoney { get; set; }

        ///<summary>
        ///买赠
        ///</summary>

        public Boolean IsGift { get; set; }

        ///<summary>
        ///价格类型
        ///</summary>

        public Int32 PriceStyle { get; set; }


        ///<summary>
        ///草稿单
        ///</summary>

        public Boolean Draft { get; set; }

        ///<summary>
        ///期初单据
        ///</summary>

        public Boolean IsIni { get; set; }

        /// <summary>
        /// 序列号（连续多个）
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Sits beside IfSerial on this output row but is a string rather than an int, so callers
        /// should not treat the two as interchangeable flags.
        /// </summary>
        public string HasSerial { get; set; }

        /// <summary>
        /// 是否有序列号
        /// </summary>
        public Int32 IfSerial { get; set; }


        /// <summary>
        /// 序列号长度
        /// </summary>
        public Int32 SerialLength { get; set; }

        ///<summary>
        ///行备注1
        ///</summary>
        public String Remarks1 { get; set; }

        ///<summary>
        ///行备注2
        ///</summary>
        public String Remarks2 { get; set; }


    }
    /// <summary>
    /// 传输实体类
    /// </summary>
    public class BuyBackBillEntity : TelriDor.Web.Models.Bill.BuyModules.BuyModules_IndexBaseModel
    {
        /// <summary>
        /// 多账目
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// KInID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// KOutID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// Handler user ID as an int; the output entity carries the same field plus PosterName for
        /// display.
        /// </summary>
        public int Poster { get; set; }
        ///<summary>
        ///对账时间
        ///</summary>
        public DateTime CheckTime { get; set; }

        ///<summary>
        ///过账时间
        ///</summary>
        public DateTime Posttime { get; set; }

        ///<summary>
        ///总金额
        ///</summary>
        public Decimal TotalMoney { get; set; }

        ///<summary>
        ///本位币总金额
        ///</summary>
        public Decimal NTotalMoney { get; set; }

        ///<summary>
        ///折扣金额
        ///</summary>
        public Decimal DiscountMoney { get; set; }

        ///<summary>
        ///本位币折扣金额
        ///</summary>
        public Decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 服务折扣
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 本位币服务折扣
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        ///<summary>
        ///价税合计金额
        ///</summary>
        public Decimal TaxMoney { get; set; }

        ///<summary>
        ///本位币价税合计
        ///</summary>
        public Decimal NTaxMoney { get; set; }


        ///<summary>
        ///实际入库金额
        ///</summary>
        public Decimal TotalInMoney { get; set; }

        ///<summary>
        ///本位币实际入库金额
        ///</summary>
        public Decimal NTotalInMoney { get; set; }

        ///<summary>
        ///初始化完成总额
        ///</summary>
        public Decimal IniCompleteTotal { get; set; }

        ///<summary>
        ///初始化未完成总额
        ///</summary>
        public Decimal IniNCompleteTotal { get; set; }

        ///<summary>
        ///完成总额
        ///</summary>
        public Decimal CompleteTotal { get; set; }

        ///<summary>
        ///未完成总额
        ///</summary>
        public Decimal NCompleteTotal { get; set; }

        ///<summary>
        ///优惠金额
        ///</summary>
        public Decimal PreferenceMoney { get; set; }

        ///<summary>
        ///本位币优惠金额
        ///</summary>
        public Decimal NPreferenceMoney { get; set; }

        ///<summary>
        ///冲减往来单位BID
        ///</summary>
        public Int32 ChargeOffBID { get; set; }

        ///<summary>
        ///往来科目指向类型
        ///</summary>
        public Int32 ChargeOffType { get; set; }

        ///<summary>
        ///冲减金额
        ///</summary>
        public Decimal ChargeOffTotal { get; set; }

        ///<summary>
        ///本位币冲减金额
        ///</summary>
        public Decimal NChargeOffTotal { get; set; }

        ///<summary>
        ///总数量
        ///</summary>
        public Decimal TotalQty { get; set; }

        ///<summary>
        ///折扣
        ///</summary>
        public Decimal Discount { get; set; }

        ///<summary>
        ///税额合计
        ///</summary>
        public Decimal Tax { get; set; }

        ///<summary>
        ///期初单据:时期
        ///</summary>
        public Int32 Period { get; set; }

        ///<summary>
        ///说明
        ///</summary>
        public String Explain { get; set; }

        ///<summary>
        ///备注
        ///</summary>
        public String Comment { get; set; }

        ///<summary>
        ///红冲原因
        ///</summary>
        public String RedReason { get; set; }


        ///<summary>
        ///草稿状态
        ///</summary>
        public Boolean Draft { get; set; }

        ///<summary>
        ///审核状态
        ///</summary>
        public IfAuditStatus IfAudit { get; set; }

        ///<summary>
        ///红蓝冲
        ///</summary>
        public String RedWord { get; set; }


        ///<summary>
        ///年结单据
        ///</summary>
        public Boolean IfYearBill { get; set; }

        ///<summary>
        ///期初单据
        ///</summary>
        public Boolean IsIni { get; set; }

        ///<summary>
        ///暂估单据
        ///</summary>
        public Boolean IfStopMoney { get; set; }

        ///<summary>
        ///结算方式
        ///</summary>
        public int SettleStyle { get; set; }

        ///<summary>
        ///结算状态
        ///</summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 价格使用编号
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 提醒天数
        /// </summary>
        public int AlertDay { get; set; }

        ///<summary>
        ///合同账单标志，实际上已经没有什么作用，因为合同管理模块已经去掉，先保留。
        ///</summary>
        public int IsInvoiceRefer { get; set; }

        ///<summary>
        ///合同账款
        ///</summary>
        public Decimal InvoiceMoney { get; set; }

        ///<summary>
        ///本位币合同账款
        ///</summary>
        public Decimal NInvoiceMoney { get; set; }


        ///<summary>
        ///原始单据编号
        ///</summary>
        public Int32 FromBillNumberID { get; set; }

        ///<summary>
        ///原始单据类型
        ///</summary>
        public Int32 FromBillType { get; set; }

        ///<summary>
        ///欠发单据
        ///</summary>
        public Boolean IsLend { get; set; }


        ///<summary>
        ///来自POS销售
        ///</summary>
        public Boolean IsFromPos { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        #region 多账目信息
        ///<summary>
        ///多账目ID
        ///</summary>
        public Int32 ATID { get; set; }

        /// <summary>
        ///往来单位ID
        /// </summary>
        public int ARAPACID { get; set; }
        ///<summary>
        ///运单号  
        ///</summary>
        public string WayBillcode { get; set; }

        ///<summary>
        ///包裹数
        ///</summary>
        public string ArticlesNumber { get; set; }

        ///<summary>
        ///包装方式
        ///</summary>
        public string PackWay { get; set; }

        ///<summary>
        ///物流公司ID
        ///</summary>
        public Int32 CarrierUnitID { get; set; }
        ///<summary>
        /// 指定送货库房ID
        /// </summary>
        public string DeliveryAddress { get; set; }
        #endregion

        /// <summary>
        /// 反审用户
        /// </summary>
        public int Reverser { get; set; }

        /// <summary>
        /// 反审时间 
        /// </summary>
        public DateTime ReverseDate { get; set; }
        /// <summary>
        /// 累计应收/付
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 累积应付/收
        /// </summary>
        public decimal APTotal { get; set; }
        /// <summary>
        /// 预计待收/付
        /// </summary>
        public decimal PreARTotal { get; set; }
        /// <summary>
        /// 预计待付
        /// </summary>
        public decimal PreAPTotal { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        public int CheckIndex { get; set; }

        #region 子表

        /// <summary>
        /// 采购退货单--明细
        /// </summary>
        public List<BuyBackBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义单据头信息
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义明细信息
        /// </summary>
        public List<CommonModules.Validation.UserParam.Dto.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion

        /// <summary>
        /// 虚库操作标志
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// Carries a list of attached file IDs as one string; this entity gives it no other
        /// structure.
        /// </summary>
        public string FileIDList { get; set; }

    }

    /// <summary>
    ///  -------传输实体类
    /// </summary>
    public class BuyBackBillDetailEntity
    {
        /// <summary>
        /// 是否修改行序号标识
        /// DataTable中作是否修改行序号的识别
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 用户代码
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 全称
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 用户备注
        /// </summary>
        public String Remarks { get; set; }

        /// <summary>
        /// 组合商品序号
        /// </summary>
        public int TeamNo { get; set; }

        ///<summary>
        ///ID
        ///</summary>
        public Int32 ID { get; set; }

        ///<summary>
        ///原始单据ID
        ///</summary>
        public Int32 OldBillID { get; set; }

        ///<summary>
        ///原始单据编号
        ///</summary>
        public Int32 OldBillNumberID { get; set; }

        ///<summary>
        ///原始单据类型
        ///</summary>
        public Int32 OldBillType { get; set; }

        ///<summary>
        ///成本价格录入
        ///</summary>
        public Decimal InputCostPrice { get; set; }

        ///<summary>
        ///商品明细成本排序
        ///</summary>
        public Int32 GoodsCostOrder { get; set; }

        ///<summary>
        ///单据红冲标志
        ///</summary>
        public String RedWord { get; set; }

        /// <summary>
        /// 商品编号（已查询显示、无存储）
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }

        ///<summary>
        ///成本价格
        ///</summary>
        public Decimal GoodsCostPrice { get; set; }

        ///<summary>
        ///是否存在成本价格录入价格
        ///</summary>
        public Boolean IsInputCostPrice { get; set; }

        ///<summary>
        ///初始化完成数量
        ///</summary>
        public Decimal IniCompleteQTY { get; set; }

        ///<summary>
        ///初始化完成金额
        ///</summary>
        public Decimal IniCompleteTotal { get; set; }

        ///<summary>
        ///初始化未完成金额
        ///</summary>
        public Decimal IniNCompleteTotal { get; set; }

        ///<summary>
        ///完成数量
        ///</summary>
        public Decimal CompleteQTY { get; set; }

        ///<summary>
        ///完成金额
        ///</summary>
        public Decimal CompleteTotal { get; set; }

        ///<summary>
        ///未完成金额
        ///</summary>
        public Decimal NCompleteTotal { get; set; }

        ///<summary>
        ///出库库房
        ///</summary>
        public Int32 KID { get; set; }

        ///<summary>
        ///入库库房
        ///</summary>
        public Int32 SID { get; set; }

        ///<summary>
        ///成本价
        ///</summary>
        public Decimal CostPrice { get; set; }

        ///<summary>
        ///商品
        ///</summary>
        public Int32 UID { get; set; }

        ///<summary>
        ///数量
        ///</summary>
        public Decimal Qty { get; set; }

        ///<summary>
        ///价格
        ///</summary>
        public Decimal Price { get; set; }

        ///<summary>
        ///本位币价格
        ///</summary>
        public Decimal NPrice { get; set; }

        ///<summary>
        ///金额
        ///</summary>
        public Decimal Total { get; set; }

        ///<summary>
        ///本位币金额
        ///</summary>
        public Decimal NTotal { get; set; }

        ///<summary>
        ///折扣
        ///</summary>
        public Decimal Discount { get; set; }

        ///<summary>
        ///折后单价
        ///</summary>
        public Decimal DiscountPrice { get; set; }

        ///<summary>
        ///本位币折后单价
        ///</summary>
        public Decimal NDiscountPrice { get; set; }

        ///<summary>
        ///折后金额
        ///</summary>
        public Decimal DiscountTotal { get; set; }

        ///<summary>
        ///本位币折后金额
        ///</summary>
        public Decimal NDiscountTotal { get; set; }

        ///<summary>
        ///税率
        ///</summary>
        public Decimal Tax { get; set; }

        ///<summary>
        ///含税单价
        ///</summary>
        public Decimal TaxPrice { get; set; }

        ///<summary>
        ///本位币含税单价
        ///</summary>
        public Decimal NTaxPrice { get; set; }

        ///<summary>
        ///价税合计
        ///</summary>
        public Decimal TaxTotal { get; set; }

        ///<summary>
        ///本位币价税合计
        ///</summary>
        public Decimal NTaxTotal { get; set; }

        ///<summary>
        ///税额
        ///</summary>
        public Decimal TaxMoney { get; set; }

        ///<summary>
        ///本位币税额
        ///</summary>
        public Decimal NTaxMoney { get; set; }

        ///<summary>
        ///单位ID
        ///</summary>
        public Int32 MUID { get; set; }

        /// <summary>
        /// 基本单位
        /// </summary>
        public Boolean IsBaseUnitID { get; set; }

        ///<summary>
        ///大单位数量
        ///</summary>
        public Decimal MQty { get; set; }

        ///<summary>
        ///大单位换算率
        ///</summary>
        public Decimal MUnitRate { get; set; }

        ///<summary>
        ///大单位描述
        ///</summary>
        public String MUnitMsg { get; set; }

        ///<summary>
        ///大单位价格
        ///</summary>
        public Decimal MPrice { get; set; }

        ///<summary>
        ///本位币大单位价格
        ///</summary>
        public Decimal NMPrice { get; set; }

        ///<summary>
        ///大单位折扣价格
        ///</summary>
        public Decimal MDiscountPrice { get; set; }

        ///<summary>
        ///本位币大单位折扣价格
        ///</summary>
        public Decimal NMDiscountPrice { get; set; }

        ///<summary>
        ///大单位含税单价
        ///</summary>
        public Decimal MTaxPrice { get; set; }

        ///<summary>
        ///本位币大单位含税单价
        ///</summary>
        public Decimal NMTaxPrice { get; set; }

        ///<summary>
        ///浮动单位ID
        ///</summary>
        public Int32 FloatUID { get; set; }

        ///<summary>
        ///浮动单位换算率
        ///</summary>
        public Decimal FloatUnitRate { get; set; }

        ///<summary>
        ///浮动单位描述
        ///</summary>
        public String FloatUnitMsg { get; set; }

        ///<summary>
        ///浮动单位数量
        ///</summary>
        public Decimal FloatQty { get; set; }

        ///<summary>
        ///仓位
        ///</summary>
        public Int32 CargoID { get; set; }

        ///<summary>
        ///属性ID
        ///</summary>
        public Int32 ItemID { get; set; }

        /// <summary>
        /// 合同账单数量
        /// </summary>
        public Decimal InvoiceQty { get; set; }

        ///<summary>
        ///合同账单浮动单位数量
        ///</summary>
        public Decimal InvoiceFloatQty { get; set; }

        ///<summary>
        ///合同账款金额
        ///</summary>
        public Decimal InvoiceMoney { get; set; }

        ///<summary>
        ///本位币合同账款金额
        ///</summary>
        public Decimal NInvoiceMoney { get; set; }

        ///<summary>
        ///买赠
        ///</summary>
        public Boolean IsGift { get; set; }

        ///<summary>
        ///价格类型
        ///</summary>
        public Int32 PriceStyle { get; set; }

        ///<summary>
        ///草稿单
        ///</summary>
        public Boolean Draft { get; set; }

        ///<summary>
        ///期初单据
        ///</summary>
        public Boolean IsIni { get; set; }

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 序列号（连续多个）
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否有序列号
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        public Int32 SerialLength { get; set; }

        /// <summary>
        /// 是否服务
        /// </summary>
        public Boolean IsService { get; set; }

        ///<summary>
        ///行备注1
        ///</summary>
        public String Remarks1 { get; set; }

        ///<summary>
        ///行备注2
        ///</summary>
        public String Remarks2 { get; set; }
    }
}
