using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using SaleModules_DetailsBaseModel = TelriDor.Web.Models.Bill.SaleModules.SaleModules_DetailsBaseModel;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
  /// <summary>
  /// One goods line of a loaded sales bill, with its invoice and write-off progress, serial, batch,
  /// lending and fee-sharing data, on top of the common sale detail fields.
  /// </summary>
  public  class SaleBillOutputDetailEntity:SaleModules_DetailsBaseModel
    {
        /// <summary>
        /// Source-bill references for the line. FromBillType uses the BillType enum here, while the
        /// stored detail keeps it as a plain int, so mapping between them goes through the enum's
        /// numeric values.
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 订单 ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// An int that has no matching BillType member still converts, but it will not match any
        /// named case.
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 订单单号
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 已开发票物品数量
        /// </summary>
        public decimal InvoiceQty { get; set; }
        /// <summary>
        /// 已开发票本位币金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 已开发票非本位币金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 已核销物品数量
        /// </summary>
        public decimal CompleteQty { get; set; }
        /// <summary>
        /// 已核销物品的本位币金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 已核销物品非本位币的总金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 是否启用输入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 输入成本价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 商品成本总价
        /// </summary>
        public decimal GoodsCostTotal { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 序列号明细
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否有序列号
        /// </summary>
        public string HasSerial { get; set; }

        /// <summary>
        /// 订单主表ID
        /// </summary>
        public int OrderBillID { get; set; }
        /// <summary>
        /// 订单主表NBID
        /// </summary>
        public long OrderBillNumberID { get; set; }

        /// <summary>
        /// 订单类型类型 ，对应BillType
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string TeamNo { get; set; }

        /// <summary>
        /// 促销单ID集合
        /// </summary>
        public string PromotionIDs { get; set; }

        /// <summary>
        /// 是否促销品
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// 确认价格
        /// </summary>
        public string PriceStyle { get; set; }

        /// <summary>
        /// 出借单据（原始）NB
        /// </summary>
        public long LendBillNumberId { get; set; }

        /// <summary>
        /// 出借单据ID
        /// </summary>
        public int LendBillId { get; set; }

        /// <summary>
        /// 出厂日期
        /// </summary>
        public string OutFacotryDate { get; set; }

        /// <summary>
        /// 销售员的ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// Code and name of the salesperson given by EID, carried for display only; the stored
        /// detail holds only EID.
        /// </summary>
        public string EUserCode { get; set; }
        public string EFullName { get; set; }


        /// <summary>
        /// 归还数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 1绿字(正常的单据)  2红字(冲红的单据)
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 单据明细的状态信息值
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
        /// 用于记录单据选择的物品价格规则ID
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 用于记录单据明细选中的物品价格对应的明细ID
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 订单未核销数量
        /// </summary>
        public decimal NoCompleteQty { get; set; }

        /// <summary>
        /// 总费用
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 非本位币总费用
        /// </summary>
        public decimal NTotalFee { get; set; }

        /// <summary>
        /// 非本位币分摊费用
        /// </summary>
        public decimal NShareFee { get; set; }

        /// <summary>
        /// 本位币分摊费用
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 分摊费用后的单价（单价+分摊费用/总数量）
        /// </summary>
        public decimal SumSharedPrice { get; set; }

        /// <summary>
        /// Line total after shared fees are added, in base currency. The N-prefixed fields that
        /// follow hold the same price and total in the non-base currency.
        /// </summary>
        public decimal SumSharedTotal { get; set; }

        /// <summary>
        /// Per its comment, a shared-fee price is the unit price plus ShareFee divided by quantity.
        /// For example, 10 + 6 / 3 = 12.
        /// </summary>
        public decimal NSumSharedPrice { get; set; }

        /// <summary>
        /// Non-base currency line total after the fee share is added.
        /// </summary>
        public decimal NSumSharedTotal { get; set; }

        /// <summary>
        /// 制单方式:默认选中下单（implicit）
        /// </summary>
        public decimal MakeOutMode { get; set; }

        /// <summary>
        /// Declared as decimal even though it reads as a flag, so comparisons need decimal
        /// literals, for example 1M.
        /// </summary>
        public decimal IfInvoice { get; set; }

    }
}
