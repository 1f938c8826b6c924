/*
 * Numbers each service the API handles, from goods and trading units through each kind of bill to
 * hand-over data. The codes run from 0 to 27 without gaps. They are separate from BillTypeToId: a
 * sale bill is 5 here but Sale is 11 there, so casting between the two enums lands on the wrong
 * kind of bill.
 */
namespace TelriDor.VelraLia {
    /// <summary>
    /// 服务编码
    ///
    /// 备注:
    /// 请增加服务时，将编码添加到删除用户数据的方法中。
    /// </summary>
    public enum ServiceCode {

        /// <summary>
        /// Zero is default(ServiceCode), so a field that was never set reads as Null, not as Ptype.
        /// </summary>
        Null = 0,

        /// <summary>
        /// 商品
        /// </summary>
        Ptype = 1,

        /// <summary>
        /// 往来单位
        /// </summary>
        Btype = 2,

        /// <summary>
        /// 往来单位扩展资料
        /// </summary>
        Ktype = 3,

        /// <summary>
        /// 销售订单
        /// </summary>
        SaleOrderBill = 4,

        /// <summary>
        /// 销售单
        /// </summary>
        SaleBill = 5,

        /// <summary>
        /// 销售退货单
        /// </summary>
        SaleBackBill = 6,

        /// <summary>
        /// 销售换货单
        /// </summary>
        SaleGoodsExchangeBill = 7,

        /// <summary>
        /// 零售单
        /// </summary>
        RetailBill = 8,

        /// <summary>
        /// 采购订单
        /// </summary>
        BuyOrderBill = 9,

        /// <summary>
        /// 采购单
        /// </summary>
        BuyBill = 10,

        /// <summary>
        /// 采购退货单
        /// </summary>
        BuyBackBill = 11,

        /// <summary>
        /// 调拨单
        /// </summary>
        AllotBill = 12,

        /// <summary>
        /// 变价调拨单
        /// </summary>
        AllotPriceBill = 13,

        /// <summary>
        /// 其他出库单
        /// </summary>
        OtherOutBill = 14,

        /// <summary>
        /// 其他入库单
        /// </summary>
        OtherInBill = 15,

        /// <summary>
        /// 盘点单
        /// </summary>
        StockCheckBill = 16,


        /// <summary>
        /// 收款单
        /// </summary>
        GatheringBill = 17,

        /// <summary>
        /// 付款单
        /// </summary>
        PaymentBill = 18,

        /// <summary>
        /// 预收款单
        /// </summary>
        PreSettleBill = 19,

        /// <summary>
        /// 预付款单
        /// </summary>
        PreSettlePayBill = 20,

        /// <summary>
        /// 现金费用单
        /// </summary>
        CashExpenseBill = 21,

        /// <summary>
        /// 费用单
        /// </summary>
        ExpenseBill = 22,

        /// <summary>
        /// 其他收入单
        /// </summary>
        InComeBill = 23,

        /// <summary>
        /// 业务凭证
        /// </summary>
        PassVchBatch = 24,

        /// <summary>
        /// WLTAPI
        /// </summary>
        WLTApi = 25,

        /// <summary>
        /// 交班数据-交班单数据
        /// </summary>
        HandOverBillData = 26,

        /// <summary>
        /// 交班数据-交班时间数据
        /// </summary>
        HandOver = 27

    }
}
