using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos
{
    /// <summary>
    /// 零售退货单输出
    /// </summary>
    [CreateMapFrom(typeof(RetailBackBill_LoadBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class RetailBackBill_LoadBillDto : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// 多账户明细集合
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 入库仓库ID
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 入库仓库名称
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// 出库仓库ID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 出库仓库名称
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 过账人ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 附件
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 过账日期
        /// </summary>
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 单据金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 单据金额（账本币）
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 优惠金额（账本币）
        /// </summary>
        public decimal NDiscountMoney { get; set; }
        /// <summary>
        /// 服务费优惠金额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }
        /// <summary>
        /// 服务费优惠金额（账本币）
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 税额（账本币）
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 收款金额
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 收款金额（账本币）
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 找零金额（账本币）
        /// </summary>
        public decimal NChange { get; set; }
        /// <summary>
        /// 找零金额
        /// </summary>
        public decimal Change { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 抹零金额（账本币）
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 小计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 扣率
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 对账期
        /// </summary>
        public int Period { get; set; }
       
        /// <summary>
        /// 红单原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核级次数：
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 红单标志：
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 核价次数：
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 用于生成发票功能，是否已经生成发票
        /// </summary>
        public int IsInvoiceRefer { get; set; }
        /// <summary>
        /// 已生成发票的金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 已生成发票的金额（账本币）
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否从费控导入
        /// </summary>
        public bool IsFromPos { get; set; }
        /// <summary>
        /// 科目ID
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 往来科目ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 核销标志
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 单据明细集合
        /// </summary>
        public List<RetailBackBill_LoadBillDto_Detail> Details { get; set; }
        /// <summary>
        /// 单据自定义项集合
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 单据自定义项集合
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 审核基数
        /// </summary>
        public int CheckIndex { get; set; } = 0;
        /// <summary>
        /// 评价单类型
        /// </summary>
        public int GridType { get; set; } = 0;
        /// <summary>
        /// 导入规则
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// 零售退货单输出字段
    /// </summary>
    [CreateMapFrom(typeof(RetailBackBillOutputDetailEntity))]
   
    [EntityClass(LowerCaseKey = true)]
    public class RetailBackBill_LoadBillDto_Detail : SaleModules_DetailsBaseDto,IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// 团购团号
        /// </summary>
        public int TeamNo { get; set; }
        /// <summary>
        /// 是否录入成本单价
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 录入成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 批次成本订单
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号（批次）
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
        /// 批次成本单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 批次成本金额
        /// </summary>
        public decimal GoodsCostTotal { get; set; }
        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 已生成发票的数量
        /// </summary>
        public decimal InvoiceQty { get; set; }
        /// <summary>
        /// 浮动单位已生成发票的数量
        /// </summary>
        public decimal InvoiceFloatQty { get; set; }
        /// <summary>
        /// 已生成发票的金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 已生成发票的金额（账本币）
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        public int OldBillID { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public Int64 OldBillNumberId { get; set; }
        /// <summary>
        /// 上游单据类型
        /// </summary>
        public int OldBillType { get; set; }
        /// <summary>
        ///  终端机ID
        /// </summary>
        public int PosID { get; set; }
        /// <summary>
        /// 价格体系代码
        /// </summary>
        public int PriceStyle { get; set; }
        /// <summary>
        /// 参与促销ID
        /// </summary>
        public string PromotionIDs { get; set; }
        /// <summary>
        /// 串号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红蓝标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人编号
        /// </summary>
        public string EUserCode { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 服务类型
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 服务内容
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 可销售库存
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
        /// <summary>
        /// 账面库存
        /// </summary>
        public decimal? AccountQty { get; set; }
    }
}
