namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    /// <summary>
    /// Flags on a bill's detail rows, kept as ints. For the CalledBy fields, 1 means another bill
    /// of that kind has used the row. For ReferenceBuyBill, ReferenceSaleBill and PromoSate, 0
    /// means not linked or not a promotion. BalancedForGoods and CalledByAdpriceBill state no value
    /// rule.
    /// </summary>
    public class ModifyAuditBillDetailState
    {
        /// <summary>
        /// 是否被采购入库单调用，1为被调用
        /// </summary>
        public int CalledByBuyInvoice { get; set; }

        /// <summary>
        /// 是否被销售开票单调用，1为被调用
        /// </summary>
        public int CalledBySaleInvoice { get; set; }

        /// <summary>
        /// 是否被采购退货单调用，1为被调用
        /// </summary>
        public int CalledByBuyBack { get; set; }

        /// <summary>
        /// 是否被采购以换代退单调用，1为被调用
        /// </summary>
        public int CalledByBuyExchange { get; set; }

        /// <summary>
        /// 是否被销售退货单调用，1为被调用
        /// </summary>
        public int CalledBySaleBack { get; set; }

        /// <summary>
        /// 是否被销售以换代出单调用，1为被调用
        /// </summary>
        public int CalledBySaleExchange { get; set; }

        /// <summary>
        /// 是否被采购入库确认单调用，1为被调用
        /// </summary>
        public int CalledByBuyReceipt { get; set; }

        /// <summary>
        /// 是否被销售出库确认单调用，1为被调用
        /// </summary>
        public int CalledBySaleReceipt { get; set; }

        /// <summary>
        /// 是否被采购评审退货单调用，1为被调用
        /// </summary>
        public int CalledByAppraisalBackBill { get; set; }
        /// <summary>
        /// 是否被采购滞销退货单调用，1为被调用
        /// </summary>
        public int CalledBySendBackBill { get; set; }

        /// <summary>
        /// 是否被上架单调用，1为被调用
        /// </summary>
        public int CalledByUPShelvesBill { get; set; }

        /// <summary>
        /// 是否被拣货单调用，1为被调用
        /// </summary>
        public int CalledByPickBill { get; set; }

        /// <summary>
        /// 是否被转库单调用，1为被调用
        /// </summary>
        public int CalledByTransportBill { get; set; }

        public int BalancedForGoods { get; set; }

        /// <summary>
        /// 是否关联，0为未关联单据
        /// </summary>
        public int ReferenceBuyBill { get; set; }

        /// <summary>
        /// 是否促销，0为非促销单据
        /// </summary>
        public int PromoSate { get; set; }

        /// <summary>
        /// 是否关联，0为未关联单据
        /// </summary>
        public int ReferenceSaleBill { get; set; }

        /// <summary>
        /// 是否被调价单调用
        /// </summary>
        public int CalledByAdpriceBill { get; set; }
    }
}
