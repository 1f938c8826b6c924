namespace TelriDor.Web.Api
{
    /// <summary>
    /// Values are implicit and in declaration order, starting from Null = 0. Adding or reordering
    /// members changes the numbers of every member after them, which breaks any caller that sends
    /// or stores them as integers.
    /// </summary>
    public enum ServiceCode
    {
        /// <summary>
        /// Null is the default value and has no handler, so a request that never sets its service
        /// code fails.
        /// </summary>
        Null = 0,
        /// <summary>
        /// API绑定服务
        /// </summary>
        ApiBinding,
        /// <summary>
        /// 获取Token服务
        /// </summary>
        AllocateToken,
        /// <summary>
        /// 访问Token刷新服务
        /// </summary>
        RefreshToken,
        /// <summary>
        /// Ptype, Btype and Ktype are dispatched to their own handlers, as are Dtype and Etype.
        /// Dtype and Etype are declared near the end, so their numbers follow PassVchBatch and do
        /// not sit next to Ktype.
        /// </summary>
        Ptype,
        Btype,
        Ktype,
        /// <summary>
        /// 销售订单
        /// </summary>
        SaleOrderBill,
        /// <summary>
        /// 销售出库单
        /// </summary>
        SaleBill,
        /// <summary>
        /// 销售退货单
        /// </summary>
        SaleBackBill,
        /// <summary>
        /// 销售换货单
        /// </summary>
        SaleGoodsExchangeBill,
        /// <summary>
        /// 零售单
        /// </summary>
        RetailBill,
        /// <summary>
        /// 采购计划单
        /// </summary>
        BuyOrderBill,
        /// <summary>
        /// 采购入库单
        /// </summary>
        BuyBill,
        /// <summary>
        /// 采购退货单
        /// </summary>
        BuyBackBill,
        /// <summary>
        /// 调拨出库
        /// </summary>
        AllotBill,
        /// <summary>
        /// 调价出库
        /// </summary>
        AllotPriceBill,
        /// <summary>
        /// 其他出库单
        /// </summary>
        OtherOutBill,
        /// <summary>
        /// 其他入库单
        /// </summary>
        OtherInBill,
        /// <summary>
        /// 盘点单
        /// </summary>
        StockCheckBill,
        /// <summary>
        /// 收款单
        /// </summary>
        GatheringBill,
        /// <summary>
        /// 付款单
        /// </summary>
        PaymentBill,
        /// <summary>
        /// 预收款单
        /// </summary>
        PreSettleBill,
        /// <summary>
        /// 预付款单
        /// </summary>
        PreSettlePayBill,
        /// <summary>
        /// 现金支出单
        /// </summary>
        CashExpenseBill,
        /// <summary>
        /// 对方科目支出单
        /// </summary>
        ExpenseBill,
        /// <summary>
        /// 对方科目收入单
        /// </summary>
        InComeBill,
        /// <summary>
        /// 单据批量审核
        /// </summary>
        PassVchBatch,
        /// <summary>
        /// 部门类别
        /// </summary>
        Dtype,
        /// <summary>
        /// 职员类别
        /// </summary>
        Etype,
        /// <summary>
        /// 自制件领料单
        /// </summary>
        SelfMadeMaterialBill,
        /// <summary>
        /// 自制件生产入库单
        /// </summary>
        SelfMadeReceiveBill
    }
}
