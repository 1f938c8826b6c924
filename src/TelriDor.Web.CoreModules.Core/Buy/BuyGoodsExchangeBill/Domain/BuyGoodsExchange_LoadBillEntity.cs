using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain
{
    /// <summary>
    /// 换货(最后汇总表实体)_14_1_20140117
    /// </summary>
    [Serializable]
    public class BuyGoodsExchange_LoadBillEntity : BuyModules_IndexBaseModel
    {


        #region 主表
        #region 以前已有的
        /// <summary>
        /// 换入库单ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 换出单ID
        /// </summary>
        public int KOutID { get; set; }


        /// <summary>
        /// 经手人ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 复核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 登帐时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 换出总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 本位币换出总金额
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 换出优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 本位币换出优惠金额
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 换出服务优惠额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 本位币换出服务优惠额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 换出税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 本位币换出税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 换入总金额
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 本位币换入总金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 换入应付金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 本位币换入应付金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 换入开单应付款
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 本位币换入开单应付款
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 代金券金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 本位币代金券金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 冲零单号ID
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 冲零类型
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 冲零额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 本位币冲零额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 商品合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 优惠率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 期数
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 单据是否是完成(是否可以删除)
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 年度单据
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否停止往来款
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 处理方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 当前处理状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 价格组
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 提醒日期
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 是否有开票参照单据(Y:有开票参看单据，N:还未开过票)
        /// </summary>
        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// 发票额
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 本位币发票额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 源单单号ID
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 源单类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 是否代销
        /// </summary>
        public bool IsLend { get; set; }

        /// <summary>
        /// 是否门店通过POS生成的单据
        /// </summary>
        public bool IsFromPos { get; set; }

        /// <summary>
        /// 账户类型ID
        /// </summary>
        public int ATID { get; set; }


        /// <summary>
        /// 往来账户核算体系ID
        /// </summary>
        public int ARAPACID { get; set; }


        #endregion
        #region 根据需要加的新字段
        #region 运输信息
        /// <summary>
        /// 运单编码
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 货物件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 承运单位ID
        /// </summary>
        public int CarrierUnitID { get; set; }

        /// <summary>
        /// 承运单位名称
        /// </summary>
        public string CarrierunitFullname { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 核销标志;0未核销，1部分核销，2全部核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 影响辅助核算复核单据标记：-1为无影响，0为待开单后立即生效、2为待审核成功后生效，1为开单后自动发起审核
        /// </summary>
        public int ModifyAuditBill { get; set; }
        #endregion
        #region Dec-18-2013
        /// <summary>
        /// 换入库
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 换出库
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 辅助核算体系名称
        /// </summary>
        public string ArapacidName { get; set; }

        /// <summary>
        /// 制单员
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 审核员
        /// </summary>
        public string AuditorName { get; set; }
        #endregion
        #endregion
        /// <summary>
        /// 多样式账户使用信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        #endregion

        #region 子表

        /// <summary>
        /// 换入明细
        /// </summary>
        public List<BuyGoodsExchange_LoadBillEntity_Detail> DetailsIn { get; set; }

        /// <summary>
        /// 换出明细
        /// </summary>
        public List<BuyGoodsExchange_LoadBillEntity_Detail> DetailsOut { get; set; }


        #endregion

        /// <summary>
        /// Uses the same -999 "not assigned" default as the save entity, so both sides read an
        /// unset import type the same way. This is the only load-side property with an initializer;
        /// the rest start at their type defaults. Unlike the save entity, IfAudit here is a plain
        /// int and AlertDay is a nullable int, so values moved between the two shapes need
        /// converting.
        /// </summary>
        public int ImportType { get; set; } = -999;//导入类型（-1/0/1）
    }
    #region 子表类

    /// <summary>
    /// 换货月汇总实体类(单据实体类)_14_1_20140117
    /// </summary>
    [Serializable]
    public class BuyGoodsExchange_LoadBillEntity_Detail : BuyModules_DetailsBaseModel
    {
        #region Dec-03-2013
        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 团队号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 进价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 顺序ID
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
        /// 商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 是否存储商品成本
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 期初应处理数量 
        /// </summary>
        public decimal IniCompleteQTY { get; set; }

        /// <summary>
        /// 期初未处理金额 
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 本位币期初未处理金额 
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 已完成数量 
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 未完成金额 
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 本位币未完成金额/入库后不更新 
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 单价成本价用于销售成本核算
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 发票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// 浮动发票数量
        /// </summary>
        public decimal InvoiceFloatQty { get; set; }

        /// <summary>
        /// 发票额
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 本位币发票额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 源单单号ID
        /// </summary>
        public int OldBillNumberID { get; set; }

        /// <summary>
        /// 源单ID
        /// </summary>
        public int OldBillID { get; set; }

        /// <summary>
        /// 源单类型
        /// </summary>
        public int OldBillType { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 商品序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 序列号是否启用
        /// </summary>
        public string HasSerial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 是否启用商品编码
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        #endregion
    }
    #endregion

}
