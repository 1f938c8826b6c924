using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain
{
    /// <summary>
    /// 换货
    /// </summary>
    public class BuyGoodsExchange_SaveBillEntity : BuyModules_IndexBaseModel
    {
        #region 主表
        #region 以前已有的
        /// <summary>
        /// 换入库单ID
        /// </summary>
        public int KInID { get; set; } = 0;

        /// <summary>
        /// 换出单ID
        /// </summary>
        public int KOutID { get; set; } = 0;

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int Poster { get; set; } = 0;

        /// <summary>
        /// 登帐时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 换出总金额
        /// </summary>
        public decimal TotalMoney { get; set; } = 0.0M;

        /// <summary>
        /// 本位币换出总金额
        /// </summary>
        public decimal NTotalMoney { get; set; } = 0.0M;

        /// <summary>
        /// 换出优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; } = 0.0M;

        /// <summary>
        /// 本位币换出优惠金额
        /// </summary>
        public decimal NDiscountMoney { get; set; } = 0.0M;

        /// <summary>
        /// 换出服务优惠额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; } = 0.0M;

        /// <summary>
        /// 本位币换出服务优惠额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; } = 0.0M;

        /// <summary>
        /// 换出税额
        /// </summary>
        public decimal TaxMoney { get; set; } = 0.0M;

        /// <summary>
        /// 本位币换出税额
        /// </summary>
        public decimal NTaxMoney { get; set; } = 0.0M;

        /// <summary>
        /// 换入总金额
        /// </summary>
        public decimal TotalInMoney { get; set; } = 0.0M;

        /// <summary>
        /// 本位币换入总金额
        /// </summary>
        public decimal NTotalInMoney { get; set; } = 0.0M;

        /// <summary>
        /// 换入应付金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; } = 0.0M;

        /// <summary>
        /// 本位币换入应付金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; } = 0.0M;

        /// <summary>
        /// 换入开单应付款
        /// </summary>
        public decimal CompleteTotal { get; set; } = 0.0M;

        /// <summary>
        /// 本位币换入开单应付款
        /// </summary>
        public decimal NCompleteTotal { get; set; } = 0.0M;

        /// <summary>
        /// 代金券金额
        /// </summary>
        public decimal PreferenceMoney { get; set; } = 0.0M;

        /// <summary>
        /// 本位币代金券金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; } = 0.0M;

        /// <summary>
        /// 冲零单号ID
        /// </summary>
        public int ChargeOffBID { get; set; } = 0;

        /// <summary>
        /// 冲零类型
        /// </summary>
        public int ChargeOffType { get; set; } = 0;

        /// <summary>
        /// 冲零额
        /// </summary>
        public decimal ChargeOffTotal { get; set; } = 0.0M;

        /// <summary>
        /// 本位币冲零额
        /// </summary>
        public decimal NChargeOffTotal { get; set; } = 0.0M;

        /// <summary>
        /// 商品合计数量
        /// </summary>
        public decimal TotalQty { get; set; } = 0.0M;

        /// <summary>
        /// 优惠率
        /// </summary>
        public decimal Discount { get; set; } = 0.0M;

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; } = 0.0M;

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
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 年度单据
        /// </summary>
        public bool IfYearBill { get; set; } = false;

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 是否停止往来款
        /// </summary>
        public bool IfStopMoney { get; set; } = false;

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
        public int AlertDay { get; set; }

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
        public int FromBillNumberID { get; set; } = 0;

        /// <summary>
        /// 源单类型
        /// </summary>
        public int FromBillType { get; set; } = 0;

        /// <summary>
        /// 是否代销
        /// </summary>
        public bool IsLend { get; set; } = false;

        /// <summary>
        /// 是否门店通过POS生成的单据
        /// </summary>
        public bool IsFromPos { get; set; } = false;

        /// <summary>
        /// 账户类型ID
        /// </summary>
        public int ATID { get; set; } = 0;


        /// <summary>
        /// 往来账户核算体系ID
        /// </summary>
        public int ARAPACID { get; set; } = 0;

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
        public int CarrierUnitID { get; set; } = 0;

        /// <summary>
        /// 收货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 核销标志;0未核销，1部分核销，2全部核销
        /// </summary>
        public int WriteOff { get; set; } = 0;

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 影响辅助核算复核单据标记：-1为无影响，0为待开单后立即生效、2为待审核成功后生效，1为开单后自动发起审核
        /// </summary>
        public int ModifyAuditBill { get; set; }

        /// <summary>
        /// 检查索引
        /// </summary>
        public int CheckIndex { get; set; }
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
        public List<BuyGoodsExchange_SaveBillEntityDetail> DetailsIn { get; set; }

        /// <summary>
        /// 换出明细
        /// </summary>
        public List<BuyGoodsExchange_SaveBillEntityDetail> DetailsOut { get; set; }
        /// <summary>
        /// 影响用户自定义档案
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 影响用户自定义档案
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }


        #endregion

        /// <summary>
        /// 是否要跳过虚拟库存检查
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// Holds the attached file IDs as a single string rather than a list. It has no
        /// initializer, so it is null whenever the caller does not set it, and code reading it has
        /// to allow for that.
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// The -999 default lies outside the listed import types (-1, 0, 1). An entity whose import
        /// type was never assigned can therefore be told apart from one set to 0, which an ordinary
        /// int default would hide. Keep the sentinel clear of any value that becomes a real import
        /// type.
        /// </summary>
        public int ImportType { get; set; } = -999;//导入类型（-1/0/1）

    }
    #region 子表类

    /// <summary>
    /// 换货实体类(单据实体类)_14_1_20140117
    /// </summary>
    public class BuyGoodsExchange_SaveBillEntityDetail : BuyModules_DetailsBaseModel
    {
        #region Dec-03-2013

        /// <summary>
        ///  入出库标志，0出，1进
        /// </summary>
        public int InOrOut { get; set; }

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
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        #endregion
    }
    #endregion
}
